using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

//
//  This wrapper class exists in order to add support for loading assets from virtual content folders
//  located within your project.  It is written in such a way to be portable to any component library project
//

namespace Escape
{
    public partial class FlexibleContentManager : ContentManager
    {
        ExclusiveContentReader m_pContentHelper;
        bool m_bDebugContentExceptions;
        public bool OutputLog { get; set; }

        #region Constructor
        public FlexibleContentManager(IServiceProvider serviceProvider, string rootDirectory) : base(serviceProvider, rootDirectory)
        {
            
            //it's important that we use the ExclusiveContentReader so it doesn't keep file handles open the entire application session.  This will prevent
            //the user from being able to make changes to any of their own content folders from the PC.
            m_pContentHelper = new ExclusiveContentReader(this, serviceProvider);
            // Exceptions and logging are off by default; turn them on to trace content problems.
            m_bDebugContentExceptions = false;
            OutputLog = false;
        }
        #endregion
    }
}
