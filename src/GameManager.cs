using System;

namespace Escape
{
    public abstract class GameManager
    {
        public abstract void Terminate();
        public abstract void ReceiveMemoryWarning();
        public abstract void ResignActive();
        public abstract void BecomeActive(bool bUpdateFromTrialMode);
        public abstract void Accelerometer();
        public abstract void Setup();
        public abstract void SetupLong();
        public abstract void Update(float fElapsedTime);
        public abstract void Render();

        public abstract void LevelLoad();
        public abstract void LevelUnload();
        public abstract void Reset();

        public abstract bool LoadStart();
        public abstract bool LoadEnd();

        // if we want to adjust the pace of the game make this method do so.
        /**
         * Call the sub game manager game speed (like tac n go)
         * Right before render happens.
         */
        virtual public void SetGameSpeed()
        {
        }

        /**
         * \brief
         * sets stored view if hud found.
         * change event call was for init if there are any vars in the hud.
         * 
         * \returns
         * false if no lang file.  
         */
        virtual public bool LoadHudView(itrHudView pHudView, uint iConfigFilename)
        {
            // no lang hud file no need to continue.
            if (pHudView == null)
                return false;

            // account for if they didn't load it.
            pHudView.ClearObjects();
            // pushes objects that don't change unless the game resize happens.
            pHudView.PushCommonElementsBack();

            // file exists give me the size and info.
            if (EngineManager.Instance.configFileExists(iConfigFilename))
            {
                // The stream is read from the pak file named by the engine; the id is the hashed
                // file id that was already checked for existence.
                ELVEVIO.elvevioInputStream pFileInput = ELVEVIO.elvevioInputStream.createInstance(iConfigFilename, EngineManager.Instance.g_szPakFile);

                if (pFileInput != null)
                {
                    // setup buffer for data;
                    int iSize = pFileInput.size();

                    // xfer to file io.
                    byte[] pBuffer = pFileInput.transferBuffer();

                    // throw this file away since we already have its data
                    pFileInput = null;

                    // GameData transfer to data
                    FileIO pHudViewFile = FileIO.createInstance((uint)iSize, pBuffer);

                    // A null FileIO returns false before PushCommonElementsFront, so the front
                    // elements are added only on success or when no file exists.
                    if (pHudViewFile != null)
                    {
                        // prep hud to load
                        pHudView.LoadData(pHudViewFile);
                        // close file when loaded. we don't need this anymore.
                        FileIO.close(pHudViewFile);
                    }
                    // failed memory issues? if it fails this is a problem.
                    else
                        return false;
                }
                else // failed on opening file.
                {
                    return false;
                }
            }
            else
            {
                // With no layout file, the common front elements are still added so that the view
                // can draw. The false return only reports that no file was loaded.
                pHudView.PushCommonElementsFront();
                return false;
            }

            // Front elements are pushed after LoadData so that they come later in the render list
            // than the loaded layout.
            pHudView.PushCommonElementsFront();

            return true;
        }

        /**
         * Allow subclasses to say whether AI should update while 
         * the game is paused (this is a hack for the MENU_LOCATION 
         * UI)
         */
        virtual public bool canUpdateAiWhenPaused()
        {
            return false;
        }

        /**
         * Allow subclasses to say they want to control the music
         * Ex: tac n go and location code.
         */
        virtual public bool useGlobalMusic()
        {
            return true;
        }

         /**
         *  Sub classes that want to keep individual image files can overload this to skip the unloading of that image file id.
         and this may be need when using a image in many places at the time.
        
         if not getting From an overload , this will always return -1 to unload any and all game textures.
        
         */
        virtual public int getSkippedUnloadTexture()
        {
            return -1;
        }
        
        /// <summary>
        /// Called every time the device back button is pressed.
        /// </summary>
        virtual public void onDeviceButtonBack() {}
        
        /// <summary>
        /// Called when purchases are disabled.
        /// </summary>
        virtual public void onPurchasesDisabled() {}

        /// <summary>
        /// Called to show unknown error message.
        /// </summary>
        /// <param name="iUnknownErrorCode">Error message to display</param>
        virtual public void onUnknownError(int iUnknownErrorCode) {}

        /// <summary>
        /// Calls any menu back sound that is set.
        /// </summary>
        virtual public void soundMenuBack() {}

        /// <summary>
        /// Calls any menu forward sound that is set.
        /// </summary>
        virtual public void soundMenuForward() {}

        /// <summary>
        /// Calls any menu back sound that is set.
        /// </summary>
        virtual public void soundMenuBack2() {}

        /// <summary>
        /// The bounds are inclusive. For example, AlmostEquals(1.0f, 1.05f, 0.05f) can be true or
        /// false depending on float rounding of the difference.
        /// </summary>
        public static bool AlmostEquals(float float1, float float2, float precision)
        {
            return (Math.Abs(float1 - float2) <= precision);
        }
    }
}
