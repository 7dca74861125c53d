/*
 * Supplies a player whose graph manager is a native embedded graph manager constructed around this
 * player, and adds an error image and a no-delay flag on top of the CCPlayer base.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Drawing;
using System.Net.Sockets;
using qualelia.CaptureCAM.Filters;


namespace qualelia.CaptureCAM
{
    public class EmbeddedPlayer : CCPlayer
    {
        [HandleProcessCorruptedStateExceptions]
        unsafe protected override void Dispose(bool disposing)
        {
            // The try block is empty, so base.Dispose sits in a finally block and the base release
            // still runs if code added to the try ever throws.
            if (disposing == true)
            {
                try
                {
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }

        unsafe protected override CDSGraphManager* CreateGraphManager()
        {
            // The block from @new is constructed in place. A null allocation yields a null
            // manager. If construction throws, the same block is passed to delete with the
            // matching size and the exception is rethrown, so the allocation is not leaked.
            CEmbeddedDSGraphManager* graph = (CEmbeddedDSGraphManager*)global::GlobalFunctions.@new(1232ul);
            try
            {
                if (graph != null)
                    return (CDSGraphManager*)global::GlobalFunctions.ConstructEmbeddedGraphManager(graph, this);
                else
                    return null;
            }
            catch (Exception)
            {
                global::GlobalFunctions.delete(graph, 1232ul);
                throw;
            }
        }

        protected bool bNoDelay;

        public EmbeddedPlayer()
        {
            try
            {
                bNoDelay = false;
            }
            catch(Exception)
            {
                // If setup fails, what the base constructor acquired is released before the
                // exception is rethrown.
                base.Dispose(true);
                throw;
            }
        }

        public Bitmap GetErrorImage(int width, int height)
        {
            // Delegates to the inherited errorPresenter, which builds the bitmap at the requested
            // size.
            return errorPresenter.GetErrorImage(width, height);
        }

        public bool NoDelay
        {
            get 
            {
                return bNoDelay;
            }
            set
            {
                bNoDelay = value;
            }
        }
    }
}
