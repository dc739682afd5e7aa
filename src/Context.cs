/*
 * Lazily creates one shared Context the first time Instance is read; Settings returns
 * ExGpgSettings.Default on each call and holds no state of its own.
 */
using ExGPG.Utility;

namespace ExGPG
{
    internal class Context
    {
        private static Context _instance;

        public static Context Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new Context();
                return _instance;
            }
        }

        public ExGpgSettings Settings
        {
            get { return ExGpgSettings.Default; }
        }
    }
}
