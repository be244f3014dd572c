using System.Collections.Generic;
using System.Linq;
using Trimble.Ssi;
using Trimble.Ssi.DriverManagement;

namespace Trimble12d
{
    /// <summary>
    /// A wrapper class around the Trimble DriverManager.
    /// This class simplifies the interface to that object.
    /// </summary>
    public class DriverManager 
    {
        private DriverManager()
        {
        }

        public static DriverManager Instance
        {
            get
            {
                return _instance;
            }
        }
        /// <summary>
        /// Created eagerly with the type. The Trimble manager inside is built lazily on the first
        /// GetDriver call.
        /// </summary>
        private static DriverManager _instance = new DriverManager();
        private Trimble.Ssi.DriverManagement.DriverManager _driver_manager = null;

        private void Init()
        {
            // Builds the Trimble manager only once, and later calls reuse it.
            if (_driver_manager != null) return;
            IsvDetails isv = new IsvDetails("TPSDK - OBLAZO Surveying v1.0", // replace this with the name that your application want to identify itself with.
                                            "00000000-0000-0000-0000-000000000000"); // this is the ISV GUID issued by Trimble.
            _driver_manager = new Trimble.Ssi.DriverManagement.DriverManager(isv);
        }

        public IDriver GetDriver(string driver_path, string driver_name)
        {
            Init();
            IList<IDriverInformation> drivers = _driver_manager.ListAvailableDrivers();
            // Matches on the exact display name, and the first of any duplicates wins.
            IDriverInformation driver = drivers.FirstOrDefault(x => x.DisplayName == driver_name);

            // If no registered driver matches, load the assembly from driver_path, register it,
            // and search again.
            if (driver == null)
            {
                // it isn't loaded yet so go looking for it
                var dll = System.Reflection.Assembly.LoadFrom(driver_path);
                _driver_manager.RegisterDriverAssembly(dll);
                drivers = _driver_manager.ListAvailableDrivers();
                driver = drivers.FirstOrDefault(x => x.DisplayName == driver_name);

                // The driver is still absent after registering, so callers must handle null.
                if (driver == null)
                    return null;
            }

            return _driver_manager.CreateDriver(driver);
        }
    }
}
