/*
 * Launches the program at the configured path, then polls for the running automation object
 * registered under proId and exposes it through a read-only property. Disposal, direct or from the
 * finalizer, may ask that object to quit, guarded by two flags.
 */
using Autodesk.AutoCAD.Interop; // This assembly is part of AutoCAD. 
using System;
using System.Runtime.InteropServices;
using System.Diagnostics;
using ReserveInfo;
using System.Threading;

namespace VALVAFEN.CAD
{
    public class AutoCADConnector : IDisposable
    {
        private AcadApplication _application;
        private bool _initialized;
        private bool _disposed;

        public AutoCADConnector(string proId)
        {
            string path = CADConfig.getPath();
            Process.Start(path)?.Dispose();
            // Ten tries, each after a two-second sleep, give about twenty seconds; lookup errors
            // are swallowed, so after all tries _application may still be null and the constructor
            // returns without error.
            for (int i = 0; i < 10; i++)
            {
                try
                {
                    Thread.Sleep(2000);
                    _application = (AcadApplication)Marshal.GetActiveObject(proId);
                    _initialized = _application != null;
                    if (_application != null) 
                    return;
                }
                catch
                {
                }
            }    
        }

        ~AutoCADConnector()// finalizer
        {
            Dispose(false);
        }

        public AcadApplication Application
        {
            get { return _application; }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        // This may be called more than one(1) time.
        protected virtual void Dispose(bool disposing)
        {
            // Errors from Quit are ignored, and _disposed is set regardless, so repeated calls do
            // nothing further.
            if (!_disposed && _initialized) // only for first time.
            {
                try
                {
                    _application.Quit();
                }
                catch
                {
                }
            }

            _disposed = true;
        }
    }
}
