using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;

using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;

using Escape.Utility;

namespace Escape
{
/// <summary>
/// This is the main type for your game
/// </summary>
public class MainApp : Microsoft.Xna.Framework.Game
{
	
	/// <summary>
	/// Milliseconds the splash stays up before Update switches to the normal state; a tap ends it
	/// sooner.
	/// </summary>
	private const int SPLASH_SCREEN_DISPLAY_TIME = 5000;
	public enum eMainAppState
	{
	    MAINAPP_STATE_TELTEVEL_SCREEN,
	    MAINAPP_STATE_NORMAL,
	};
	
	
	public static GraphicsDeviceManager graphics;
	static MainApp thisApp;
	EngineManager m_pEngineManager;
	
	/// <summary>
	/// Constructor runs before the lifecycle events fire, so the three handlers are wired here;
	/// thisApp is set first so getInstance works from anything built during Initialize.
	/// </summary>
	public MainApp()
	{
		graphics = new GraphicsDeviceManager( this );
	    // No depth buffer is requested; the render target below is also created without depth, so
	    // all drawing must rely on draw order.
	    graphics.PreferredDepthStencilFormat = DepthFormat.None;
	    
	    graphics.IsFullScreen = true;
		
		//Add support for resource loading from our virtual content folders
		Content = new FlexibleContentManager( base.Content.ServiceProvider, "Content" );
	    
	    // We are targeting 35 FPS, so calculate the #seconds per frame.  We use this as the physics rate-- it's important
	    // to keep physics running consistently.  50 FPS is a little TOO interactive for this game.
		TargetElapsedTime = TimeSpan.FromSeconds(1/35.0);
		
		thisApp = this;
    
        // Launching shows the splash, Activated skips it and restores saved state, Deactivated
        // saves it.
        PhoneApplicationService.Current.Activated += new EventHandler<ActivatedEventArgs>(MainApp_OnApplicationActivated);
        PhoneApplicationService.Current.Deactivated += new EventHandler<DeactivatedEventArgs>(MainApp_OnApplicationDeactivated);
		PhoneApplicationService.Current.Launching += new EventHandler<LaunchingEventArgs>(MainApp_OnApplicationLaunching);
		
		
		
	}

	bool m_bBackButtonHandled = false;
	bool m_bTrialModeOnSuspend = false;

	bool m_bDisplayTitleUpdateMessage = false;
	public static bool bNetworkCallsAllowed = true;

	
	/// <summary>
	/// Allows the game to perform any initialization it needs to before starting to run.
	/// This is where it can query for any required services and load any non-graphic
	/// related content.  Calling base.Initialize will enumerate through any components
	/// and initialize them as well.
	/// </summary>
	protected override void Initialize()
	{
		// Logical world size used by physics and default drawing, independent of the device
		// resolution.
		g_fScreenWidth = 48.0f;
        g_fScreenHeight = 28.8f;

        g_fScreenWidthHalf = g_fScreenWidth / 2.0f;
        g_fScreenHeightHalf = g_fScreenHeight / 2.0f;

        // Width and height are swapped on purpose: the viewport is read in portrait, while the
        // game treats the long side as width. A 480x800 viewport gives an actual width of 800 and
        // half-width of 400.
        g_fActualScreenWidth = graphics.GraphicsDevice.Viewport.Height;
        g_fActualScreenHeight = graphics.GraphicsDevice.Viewport.Width;

        g_fActualScreenWidthHalf = g_fActualScreenWidth / 2.0f;
        g_fActualScreenHeightHalf = g_fActualScreenHeight / 2.0f;

		
		// 35 matches the frame rate set by TargetElapsedTime in the constructor.
		m_pEngineManager = EngineManager.createInstance(35);	
		
		// The game manager must be set up before base.Initialize, which calls LoadContent and
		// starts the component updates.
		m_pEngineManager.Setup( EscapeGameManager.createInstance() );
		
		
		base.Initialize();
	}


	
	BasicEffect m_pBasicEffect;
	BasicEffect m_pHudEffect;
	RenderTarget2D m_pRenderTarget;
	SamplerState m_pNonPowerOfTwoSampler;
	Rectangle m_mainScissorRectangle;
	GamerServicesComponent m_pGamerServiceInstance = null;
	
	
    /// <summary>
    /// LoadContent will be called once per game and is the place to load
    /// all of your content.
    /// </summary>
    protected override void LoadContent()
    {
		// Create the basic effect, which will be used for the textures
		m_pBasicEffect = new BasicEffect( base.GraphicsDevice );
		
		// Vertex colours are on so per-vertex tint multiplies the texture.
		m_pBasicEffect.VertexColorEnabled = true;
		
		// Turn on texturing
		m_pBasicEffect.TextureEnabled = true;
		
		// This does the 3D to 2D conversion
		m_pBasicEffect.Projection = Matrix.CreateOrthographicOffCenter( 0, base.GraphicsDevice.Viewport.Width, 
			0, base.GraphicsDevice.Viewport.Height, 0, 10 );

		// Same as the world effect but with Y flipped (top = 0) so HUD coordinates grow downward
		// like screen pixels.
		m_pHudEffect = new BasicEffect( base.GraphicsDevice );
		m_pHudEffect.VertexColorEnabled = true;
		m_pHudEffect.TextureEnabled = true;
		m_pHudEffect.Projection = Matrix.CreateOrthographicOffCenter( 0, base.GraphicsDevice.Viewport.Width, 
			base.GraphicsDevice.Viewport.Height, 0, 0, 10 );
			
		// Create the render target we will use, the size of the actual screen
		m_pRenderTarget = new RenderTarget2D( GraphicsDevice, GraphicsDevice.PresentationParameters.BackBufferWidth, 
			GraphicsDevice.PresentationParameters.BackBufferHeight, false, SurfaceFormat.Color, DepthFormat.None );
			
		// We need this to render non-power-of-two textures (like the above)
		m_pNonPowerOfTwoSampler = new SamplerState();
		// Clamp addressing is required for non-power-of-two textures on this profile; wrap modes
		// would fail.
		m_pNonPowerOfTwoSampler.AddressU = TextureAddressMode.Clamp;
		m_pNonPowerOfTwoSampler.AddressV = TextureAddressMode.Clamp;
		m_pNonPowerOfTwoSampler.AddressW = TextureAddressMode.Clamp;
		// Keeps the filter of the default sampler so only addressing changes.
		m_pNonPowerOfTwoSampler.Filter = GraphicsDevice.SamplerStates[0].Filter;

		// Captured once so views can restore the full-screen scissor after clipping.
		m_mainScissorRectangle = graphics.GraphicsDevice.ScissorRectangle;
		
}

    /// <summary>
    /// UnloadContent will be called once per game and is the place to unload
    /// all content.
    /// </summary>
    protected override void UnloadContent()
    {
    }	
    
    
    /// <summary>
	/// Allows the game to run logic such as updating the world,
	/// checking for collisions, gathering input, and playing audio.
	/// </summary>
	/// <param name="gameTime">Provides a snapshot of timing values.</param>
	protected override void Update( GameTime gameTime )
	{
		
		// Back is polled every frame; m_bBackButtonHandled stops a held button from firing again
		// until it is released.
		GamePadState oCurrentGamepadState = GamePad.GetState( PlayerIndex.One );
	    if( oCurrentGamepadState.Buttons.Back == ButtonState.Pressed )
	    {
	    	if( !m_bBackButtonHandled )
	    	{
		    	onDeviceButtonBack();
		    	// Returning skips touches, state updates and base.Update for this frame so the
		    	// back press is the only action taken.
		    	return;
	    	}
	    }
	    else
	    {
	    	m_bBackButtonHandled = false;
	    }
	    
	    UpdateTouches();
	    
		// Touches are processed before the state switch, so a splash tap makes this same frame run
		// in the normal state.
		switch( m_eMainAppState )
		{
		    case eMainAppState.MAINAPP_STATE_TELTEVEL_SCREEN:
		    {
		        // ElapsedGameTime.Milliseconds is only the millisecond component; at 35 FPS each
		        // frame adds about 28, so the splash ends after roughly 178 frames.
		        m_iSplashScreenElapsedTime += gameTime.ElapsedGameTime.Milliseconds;
		        if( m_iSplashScreenElapsedTime >= SPLASH_SCREEN_DISPLAY_TIME )
		        {
		            m_eMainAppState = eMainAppState.MAINAPP_STATE_NORMAL;
		            m_iSplashScreenElapsedTime = 0;
		            
		            // Release the splash texture and tell the HUD so it no longer draws it.
		            m_pTELTEVELSplashScreen.Dispose();
		            m_pTELTEVELSplashScreen = null;
		            EscapeGameManager.getInstance().GetHudView().clearSplashImage();
		        }
		        break;
		    }
		        
		    case eMainAppState.MAINAPP_STATE_NORMAL:
		    {
		        PhysicsView.getInstance().update();
		        break;
		    }
		}
		
	    
	    // base.Update runs the gamer services component, which throws this exception when a title
	    // update is required.
	    try
	    {
			
			base.Update( gameTime );
		}
	    catch( GameUpdateRequiredException )
		{
			// This will happen if the user has been suspended for a long time (e.g. battery died)
			// and re-awakened, and we are now out of date with the latest update
			
			// this is also the error that happens when they are trying the full version
			// since the game might be out of date with the trial version, or vice versa
			// so this check tries to catch that scenario and ignore it so they can still
			// play the game, there are no network calls in the game so the only gamer service
			// calls will be to buy the full version of the game
			HandleGameUpdateRequired();
		}
	}

	
	
	/// <summary>
	/// Routes raw touches by app state: during play to the physics view, during the splash any new
	/// press dismisses it.
	/// </summary>
	protected void UpdateTouches()
	{
		TouchCollection c = TouchPanel.GetState();

		int iNumberTouches = c.Count;
			
		switch( m_eMainAppState )
	    {
	        case eMainAppState.MAINAPP_STATE_NORMAL:
		    {
		    	
		    	for (int i = 0; i < iNumberTouches; i++)
		    	{
		    		TouchLocation t = c[i];
		    		
		    		switch( t.State )
		    		{
			    		case TouchLocationState.Pressed:
					    {
					    	bool bIgnoreBegin = false;
					    	// The whole collection is passed for each pressed touch, so a frame
					    	// with two new presses calls this twice with the same data.
					    	PhysicsView.getInstance().HandleInputBegan( c, ref bIgnoreBegin );
					    	
					    	
					    	
					    	break;
					    }
		    			case TouchLocationState.Moved:
					    {    
			    			PhysicsView.getInstance().HandleInputMove( c );
					    	break;
					    }
			        	case TouchLocationState.Released:
					    {	
			        		PhysicsView.getInstance().HandleInputEnd( c );
					        break;
					    }
			        	
		    		}
		    		
		    	}
		    	
		        break;
		    }
		    case eMainAppState.MAINAPP_STATE_TELTEVEL_SCREEN:
		    {
		    	
				for (int i = 0; i < iNumberTouches; i++)
		    	{
		    		TouchLocation t = c[i];
		    		
		    		switch( t.State )
		    		{
				    	// hacky!
				    	case TouchLocationState.Pressed:
						{
					    	// Same dismissal steps as the timer path in Update; keep both in step.
					    	m_eMainAppState = eMainAppState.MAINAPP_STATE_NORMAL;
					        m_iSplashScreenElapsedTime = 0;
					        
					        m_pTELTEVELSplashScreen.Dispose();
					        m_pTELTEVELSplashScreen = null;
					        EscapeGameManager.getInstance().GetHudView().clearSplashImage();
					    	
					        break;
						}
		    		}

		    	}
		        
		        break;
		    }
		}
	}
	
	protected override void Draw( GameTime gameTime )
	{
		// Alpha blending is set every frame because drawing code elsewhere may change the blend
		// state.
		GraphicsDevice.BlendState = BlendState.AlphaBlend;
		
		switch( m_eMainAppState )
		{
		    case eMainAppState.MAINAPP_STATE_TELTEVEL_SCREEN:
		    {
		    	// The HUD projection is centred on the screen and swaps X and Y, then rotated by
		    	// the physics view's HUD matrix, so the splash lines up with the landscape layout.
		    	Vector2 vHalfScreen = new Vector2( getInstance.getActualScreenWidthHalf(), getInstance.getActualScreenHeightHalf() );
		    	Vector2 vMin = -vHalfScreen;
		    	Vector2 vMax = vHalfScreen;
		    	
		    	getInstance.getHudEffect.Projection = Matrix.CreateOrthographicOffCenter( vMin.Y, vMax.Y, vMin.X, vMax.X, 0, 10 );
		    	
		    	Matrix mHudWorld = Matrix.Multiply( Matrix.CreateTranslation( -getInstance.getActualScreenWidthHalf(), 
		    		-getInstance.getActualScreenHeightHalf(), 0 ), PhysicsView.getInstance().m_hudRotMat );
		    	getInstance.getHudEffect.World = mHudWorld;
		    	
		    	EngineManager.Instance.GetHud().Render();
		        break;
		    }
		    
		    case eMainAppState.MAINAPP_STATE_NORMAL:
		    {
		        PhysicsView.getInstance().Render();
		        break;
		    }
		}
		
		base.Draw( gameTime );
		
		// deferred from Update(), see HandleGameUpdateRequired()
		if( m_bDisplayTitleUpdateMessage )
		{
			// Cleared first so the prompt is requested at most once per HandleGameUpdateRequired
			// call.
			m_bDisplayTitleUpdateMessage = false;
			
			// Opening a message box while the Guide is showing throws, so the prompt is dropped in
			// that case.
			if( !Guide.IsVisible )
			{
				List<string> oButtons = new List<string>();
				oButtons.Add( AppResources.NO );
				oButtons.Add( AppResources.YES );
				
				// The button list is No, Yes, with index 1 (Yes) as the default.
				Guide.BeginShowMessageBox( AppResources.UPDATE_TITLE, AppResources.UPDATE_AVAILABLE, oButtons, 1, 
					MessageBoxIcon.Alert, new AsyncCallback( UpdateDialogGetMBResult ), null );
			}
		}
	}
	
	/// <summary>
	/// Runs on the Guide callback, not the game loop. Null means the box was dismissed without a
	/// choice, and nothing is changed.
	/// </summary>
	protected void UpdateDialogGetMBResult( IAsyncResult userResult )
	{
		int? userChoice = Guide.EndShowMessageBox( userResult );
		
		if( userChoice.HasValue )
		{
			// user selected option 1 'yes'
			if( userChoice.Value > 0 )
			{
				

				// Trial players go to the Marketplace page, where the full version can be bought.
				if( Guide.IsTrialMode )
				{
					// user is in trial mode, so no way to flip license here
					Guide.ShowMarketplace( PlayerIndex.One );
				}
				else
				{
 					// Without a ContentIdentifier the task shows this app's own Marketplace page.
 					MarketplaceDetailTask oMarketPlaceTask = new MarketplaceDetailTask();
 					
 					oMarketPlaceTask.ContentType = MarketplaceContentType.Applications;
 					oMarketPlaceTask.Show();
				}
			}
			else
			{
				// user cancelled, don't bug him
			    bNetworkCallsAllowed = false; 
			}
		}
	}
	
	
	/// <summary>
	/// On the main menu, or when no ViewManager exists, back exits, or shows the exit upsell in
	/// trial mode; otherwise the current view handles it.
	/// </summary>
	void onDeviceButtonBack()
    {
		switch( m_eMainAppState )
	    {
		    case eMainAppState.MAINAPP_STATE_NORMAL:
		    {
				// With no ViewManager there is no view to push the upsell onto.
				if( ViewManager.getInstance() == null || 
					ViewManager.getInstance().getCurrentView() == EscapeGameManager.getInstance().MainMenu )	
				{
					// show upsell dlg if in trial mode
					if( IsTrialMode() )
					{
						EscapeGameManager.getInstance().UpsellPopup.setPopupState( EscapeUpsellPopup.eUpsellState.UPSELL_STATE_EXITING );
						if( ViewManager.getInstance() != null )
						{
							ViewManager.getInstance().pushView( EscapeGameManager.getInstance().UpsellPopup, false );
						}
					}
					else
					{
						Exit();
					}
				}
				else
				{
					ViewManager.getInstance().onDeviceButtonBack();
				}
				// Every path sets the flag, so a held back fires once until it is released.
				m_bBackButtonHandled = true;
		        break;
		    }
		        
		    // Back during the splash exits at once.
		    default:
		    {
    		    Exit();
    		    break;
		    }
        }
	}
	
	public bool IsTrialMode()
	{
		return Guide.IsTrialMode;
	}
	
	/// <summary>
	/// Sends the player to buy the full game, or reports that purchasing is disabled for the
	/// signed-in gamer.
	/// </summary>
	public void ShowMarketplace()
	{
		
		// assume if user not null, it is signed in
		// otherwise they have cancelled
		
		// store prev. state so we can do some sanity checking while
		// we are away
		m_bTrialModeOnSuspend = Guide.IsTrialMode;
		
		SignedInGamer current_user = Gamer.SignedInGamers[ PlayerIndex.One ];
		
		try
		{
			// No signed-in gamer still goes to the Marketplace; only a gamer without purchase
			// rights is refused.
			if( current_user == null || 
				(current_user != null && current_user.Privileges.AllowPurchaseContent ) )
			{
				// Use this to flip license, or purchase the full game
				Guide.ShowMarketplace( PlayerIndex.One );
			}
			else
			{
				m_pEngineManager.GetGameManager().onPurchasesDisabled();
			}
		}
		catch( GameUpdateRequiredException )
		{
			// still cool, just flipping license, purchasing full version
			Guide.ShowMarketplace( PlayerIndex.One );
		}
		
		catch (Exception)
		{
			// 20 is passed through as the error code for this failure.
			m_pEngineManager.GetGameManager().onUnknownError(20);
		}
		
	}
	
	
	/// <summary>
	/// Called from Update when base.Update throws GameUpdateRequiredException.
	/// </summary>
	public void HandleGameUpdateRequired()
	{
		if( m_pGamerServiceInstance != null )
		{
			// prevent it from looping
			m_pGamerServiceInstance.Enabled = false;
		}
		
		// must defer showing the popup until the first Draw() call
		m_bDisplayTitleUpdateMessage = true;
	}
	
	
	Texture2D m_pTELTEVELSplashScreen;
	
	eMainAppState m_eMainAppState;
	int m_iSplashScreenElapsedTime;

	
	public static MainApp getInstance
	{
		get
		{
			return thisApp;
		}
	}
	
	public BasicEffect getEffect
	{
		get
		{
			return m_pBasicEffect;
		}
	}
	
	public BasicEffect getHudEffect
	{
		get
		{
			return m_pHudEffect;
		}
	}
	
	public RenderTarget2D getRenderTarget
	{
		get
		{
			return m_pRenderTarget;
		}
	}
	
	public SamplerState getNonPowerOfTwoSampler
	{
		get
		{
			return m_pNonPowerOfTwoSampler;
		}	
	}
	
	
	public Rectangle getDefaultScissorRectangle()
	{
		return m_mainScissorRectangle;
	}
	
	public eMainAppState getMainAppState()
	{
		return m_eMainAppState;
	}
	
	
	
	// NOT AND ASP.NET, IF THE SYSTEM IS CALLING THIS YOU KNOW YOU HAVE PROBLEMS
	// do necessary cleanup here, other platforms need to store state, etc.
	
	// on windows phone 7, if the user is suspending, this is called (dev testing, manually stopping, not a normal close)
	// and right before it is called, all generated textures are destroyed (renderer->shutdown() basically)
	// in order to counter this, we dont load unmanaged content (generated text, render targets) until after the device is created
	protected override void OnExiting( object sender, ExitingEventArgs args )
	{
		// EngineManager.Instance can still be null if the app exits before Initialize.
		if(EngineManager.Instance != null)
		{
	    	EngineManager.Instance.GetGameManager().Terminate();
		}
		
		base.OnExiting( sender, args );
	}

	protected override void OnDeactivated( object sender, System.EventArgs args )
	{
		base.OnDeactivated( sender, args );
		
		if(EngineManager.Instance != null && EngineManager.Instance.GetGameManager() != null)
		{
			EngineManager.Instance.GetGameManager().ResignActive();
		}
	}
	
	protected override void OnActivated( object sender, System.EventArgs args )
	{
		base.OnActivated( sender, args );

	    // true if the app was suspended while in trial mode, and the user has
	    // unlocked the full game from marketplace, so we can handle the state exception here
	    // if we resume into the game
		if( m_bTrialModeOnSuspend == true && !IsTrialMode() )
		{
			if( EngineManager.Instance != null && EngineManager.Instance.GetGameManager() != null)
	   		{
	   			// flip license while we are in resuscitate mode
	   			// the gamer service call gets delayed so it doesnt break the application excpetion
	   			EngineManager.Instance.GetGameManager().BecomeActive( true );
			}
		}
		else
		{
			if( EngineManager.Instance != null && EngineManager.Instance.GetGameManager() != null)
	   		{
				EngineManager.Instance.GetGameManager().BecomeActive( false );
			}
		}
		
	}
    
	#region tombstoning
    private void MainApp_OnApplicationLaunching(object sender, LaunchingEventArgs e)
    {
        // Only a fresh launch shows the splash; reactivation goes straight to the normal state.
        m_eMainAppState = eMainAppState.MAINAPP_STATE_TELTEVEL_SCREEN;
        
        // The splash is loaded with LoadExclusive, so it does not go through the shared content
        // cache.
        m_pTELTEVELSplashScreen = ((FlexibleContentManager)base.Content).LoadExclusive<Texture2D>( "TELTEVEL_Splash" );
        EscapeGameManager.getInstance().GetHudView().setSplashImage( m_pTELTEVELSplashScreen );
        
        // do NOT load game here, it needs to happen in EscapeGameManager.onInitUnmanaged();
    }
 	
    
    private void MainApp_OnApplicationDeactivated(object sender, DeactivatedEventArgs e)
    {
    	EscapeTombstoneState oData = EscapeGameManager.getInstance().getTombstoneState();
    	
        // State.Add throws if the key already exists; OnApplicationActivated removes it after
        // restoring.
        PhoneApplicationService.Current.State.Add( "TransientState", oData );
      
    }

    private void MainApp_OnApplicationActivated(object sender, ActivatedEventArgs e)
    {
    	// Coming back from tombstoning skips the splash, because Launching does not run; a splash
    	// still up (the game was only left, not tombstoned) ends by its tap or timer.
    	if( m_pTELTEVELSplashScreen == null )
    	{
    		m_eMainAppState = eMainAppState.MAINAPP_STATE_NORMAL;
    	}
    	
        // The key is missing when the process was kept alive, so restore only when it is present.
        if (PhoneApplicationService.Current.State.ContainsKey("TransientState"))
        {
            EscapeTombstoneState oData = ( EscapeTombstoneState ) PhoneApplicationService.Current.State["TransientState"];
            
            EscapeGameManager.getInstance().setTombstoneState( oData );
            
            // Removed so the next deactivation can Add under the same key again.
            PhoneApplicationService.Current.State.Remove("TransientState");
        }
    }
    #endregion
    
    
	#region Retrieve Defined Screen Dimesions

    // this dimensions will be used to start physics simulation and default drawing space
    private float g_fScreenWidth;
    private float g_fScreenHeight;

    private float g_fScreenWidthHalf;
    private float g_fScreenHeightHalf;

    // hard coded device resolution dimensions
    // they are saved here to avoid calling into the main app every draw loop
    private float g_fActualScreenWidth;
    private float g_fActualScreenHeight;

    private float g_fActualScreenWidthHalf;
    private float g_fActualScreenHeightHalf;

    /// <summary>
    /// Retrieves the defined screen's width in half
    /// </summary>
    /// <returns></returns>
    public float getScreenWidthHalf()
    {
        return g_fScreenWidthHalf;
    }

    /// <summary>
    /// Retrieves the defined screen's height in half
    /// </summary>
    /// <returns></returns>
    public float getScreenHeightHalf()
    {
        return g_fScreenHeightHalf;
    }

    /// <summary>
    /// Retrieves the defined screen's width
    /// </summary>
    /// <returns></returns>
    public float getScreenWidth()
    {
        return g_fScreenWidth;
    }

    /// <summary>
    /// Retrieves the defined screen's height
    /// </summary>
    /// <returns></returns>
    public float getScreenHeight()
    {
        return g_fScreenHeight;
    }
    #endregion

    #region Retrieve Actual Screen Dimensions

    /// <summary>
    /// Retrieves the actual screen's width
    /// </summary>
    /// <returns></returns>
    public float getActualScreenWidth()
    {
        return g_fActualScreenWidth;
    }

    /// <summary>
    /// Retrieves the actual screen's height
    /// </summary>
    /// <returns></returns>
    public float getActualScreenHeight()
    {
        return g_fActualScreenHeight;
    }

    /// <summary>
    /// Retrieves the actual screen's width in half
    /// </summary>
    /// <returns></returns>
    public float getActualScreenWidthHalf()
    {
        return g_fActualScreenWidthHalf;
    }

    /// <summary>
    /// Retrieves the actual screen's height in half
    /// </summary>
    /// <returns></returns>
    public float getActualScreenHeightHalf()
    {
        return g_fActualScreenHeightHalf;
    }

    #endregion

    /// <summary>
    /// Loads an image from memory of a particular device
    /// </summary>
    /// <param name="pFilename"></param>
    /// <returns></returns>
	public Texture2D LoadImage( string pFilename )
    {
        // Returns null when loading fails, so callers must check for null.
        try
        {
            Texture2D pTexture = ((FlexibleContentManager)this.Content).LoadExclusive<Texture2D>( pFilename );
            return pTexture;
		}
		catch(Exception)
		{
			return null;
		}
    }
    
}
}
