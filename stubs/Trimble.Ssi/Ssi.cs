// Stand-in for Trimble's SDK (Trimble.Ssi) and its licensing, which no registry serves.
// Written from the calls of Trimble12d: the exceptions, drivers, connections and licence server.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Trimble.Ssi.Interfaces;
using Trimble.Ssi.Interfaces.RadioConfiguration;

namespace Trimble.Ssi
{
    public class SsiException : Exception
    {
        public SsiException(string message) : base(message) { }
    }

    public class SensorException : SsiException
    {
        public SensorException(string message) : base(message) { }
    }

    public class SensorBusyException : SensorException
    {
        public SensorBusyException(string message) : base(message) { }
    }

    public class OperationCanceledException : SensorException
    {
        public OperationCanceledException(string message) : base(message) { }
    }

    public class OperationNotSupportedException : SensorException
    {
        public OperationNotSupportedException(string message) : base(message) { }
    }

    public class OperationTimeoutException : SensorException
    {
        public OperationTimeoutException(string message) : base(message) { }
    }

    public class DriverException : SsiException
    {
        public DriverException(string message) : base(message) { }
    }

    public class AuthorizationException : SsiException
    {
        public AuthorizationException(string message) : base(message) { }
    }

    public class InvalidMeasurementException : SsiException
    {
        public InvalidMeasurementException(string message, bool std_dev_not_reached, bool tilt_out_of_range, bool wrong_target_distance) : base(message)
        {
            IsStdDevNotReached = std_dev_not_reached;
            IsTiltOutOfRange = tilt_out_of_range;
            IsWrongTargetDistance = wrong_target_distance;
        }

        public bool IsStdDevNotReached { get; }
        public bool IsTiltOutOfRange { get; }
        public bool IsWrongTargetDistance { get; }
    }

    // The application's ISV name and GUID; the stand-in checks neither.
    public class IsvDetails
    {
        public IsvDetails(string name, string guid) { }
    }
}

namespace Trimble.Ssi.DriverManagement
{
    public interface IDriverInformation
    {
        string DisplayName { get; }
    }

    public interface IDriver
    {
        ISensor CreateSensor();
    }

    public class DriverManager
    {
        private readonly List<DriverInformation> _drivers = new List<DriverInformation>();

        public DriverManager(IsvDetails isv) { }

        public IList<IDriverInformation> ListAvailableDrivers()
        {
            return _drivers.ToList<IDriverInformation>();
        }

        // Adds every driver class of the assembly, named by its class name.
        public void RegisterDriverAssembly(Assembly assembly)
        {
            foreach (Type type in assembly.GetTypes().Where(t => typeof(IDriver).IsAssignableFrom(t) && t.IsClass && !t.IsAbstract))
            {
                _drivers.Add(new DriverInformation(type));
            }
        }

        public IDriver CreateDriver(IDriverInformation driver)
        {
            return (IDriver)Activator.CreateInstance(((DriverInformation)driver).Type);
        }

        private class DriverInformation : IDriverInformation
        {
            public DriverInformation(Type type) { Type = type; }
            public Type Type { get; }
            public string DisplayName { get { return Type.Name; } }
        }
    }
}

namespace Trimble.Ssi.Connection
{
    public class ConnectionException : SsiException
    {
        public ConnectionException(string message) : base(message) { }
    }

    public class NotConnectedException : ConnectionException
    {
        public NotConnectedException(string message) : base(message) { }
    }

    public class AlreadyConnectedException : ConnectionException
    {
        public AlreadyConnectedException(string message) : base(message) { }
    }

    public class InstrumentInUseException : ConnectionException
    {
        public InstrumentInUseException(string message) : base(message) { }
    }

    public enum ConnectionType { UsbTcp, BluetoothVirtual, BluetoothRadioVirtual, RadioVirtual }

    public enum ConnectionParameterType { Bluetooth, BluetoothRadio, Radio }

    public interface IConnectionParameter { }

    public interface IBluetoothParameterComPort
    {
        int Port { get; set; }
    }

    public interface IConnectionParameterBluetoothSettings : IConnectionParameter, IBluetoothParameterComPort { }

    public interface IConnectionParameterRadioSettings : IConnectionParameter, IRadioConfiguration
    {
        int Port { get; set; }
    }

    public interface IConnectionParameterBluetoothRadioSettings : IConnectionParameter, IRadioConfiguration
    {
        IConnectionParameter BluetoothParameter { get; }
    }

    public class ConnectionSettings
    {
        private readonly IList<IConnectionParameter> _parameters;

        public ConnectionSettings(ConnectionType type) : this(type, new List<IConnectionParameter>()) { }

        public ConnectionSettings(ConnectionType type, IList<IConnectionParameter> parameters)
        {
            _parameters = parameters;
        }

        public T GetParameter<T>() where T : class
        {
            return _parameters.OfType<T>().FirstOrDefault();
        }
    }
}

namespace Trimble.Csi.Licensing
{
    // Stands for Trimble's licence server, and always refuses: it issues and accepts no licence.
    public static class LicenseManager
    {
        public static void LicenseOnline()
        {
            throw Refusal();
        }

        public static string GetSerialNumber()
        {
            return Environment.MachineName;
        }

        public static string FetchLicenseOnline(string serial_number)
        {
            throw Refusal();
        }

        public static void ImportLicense(string file_name, bool overwrite)
        {
            throw Refusal();
        }

        private static Exception Refusal()
        {
            return new UnauthorizedAccessException("The licence server refused: no licence is issued here.");
        }
    }
}
