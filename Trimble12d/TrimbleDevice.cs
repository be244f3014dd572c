/*
 * Wraps one SSI total-station sensor behind a flat set of methods that take and return plain
 * values (strings, ints, doubles and out parameters), and keeps a static registry of the wrappers
 * keyed by an incrementing integer id. CreateDevice builds the sensor from a driver and registers
 * it. One of the Connect methods must then succeed, and it calls Setup to hook the target,
 * idle-angle and tracking events. Synchronous calls answer through out parameters, while Begin*
 * calls, tracking and event handlers push StreamMessage objects through StreamMessageReady. Most
 * wrappers turn a caught failure into a plain Exception whose text comes from HandleExceptions,
 * and failures on the asynchronous paths become an Ok=false StreamMessage instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Trimble.Ssi;
using Trimble.Ssi.Connection;
using Trimble.Ssi.Interfaces;
using Trimble.Ssi.Interfaces.Joystick;
using Trimble.Ssi.Interfaces.RadioConfiguration;
using Trimble.Ssi.Interfaces.Servo;
using Trimble.Ssi.Interfaces.Tilt;
using Trimble.Ssi.Interfaces.TotalStation;
using Trimble.Ssi.Interfaces.TotalStation.Observations;
using Trimble.Ssi.Interfaces.TotalStation.Search;
using Trimble.Ssi.Interfaces.TotalStation.Targets;
using Trimble.Ssi.Interfaces.TotalStation.TargetAiming;
using Trimble.Ssi.Interfaces.Power;
using Trimble.Ssi.Interfaces.SensorProperties;
using Trimble.Ssi.Interfaces.ScanningSensor;
using Trimble.Ssi.Interfaces.Baselevel;
using DalbeRia;
using DalbeRia.StreamMessages;
using DalbeRia.Data;
using Trimble.Csi.Licensing;

namespace Trimble12d
{
    /// <summary>
    /// Instances are made through CreateDevice, which gives each a unique ID and makes it reachable
    /// through GetDevice. The fields _stream_idle_angle, _is_setting_target, _last_idle_angle and
    /// _sdev carry state between the public calls and the event handlers that Setup attaches.
    /// </summary>
    public class TrimbleDevice
    {
        #region Callback
        //Callback definitions
        /// <summary>
        /// Sends the messages when streaming.
        /// </summary>
        public event Action<StreamMessage> StreamMessageReady;

        /// <summary>
        /// Signals messages being logged.
        /// </summary>
        public event Action<string, bool> MessageLogged;

        #endregion

        /// <summary>
        ///     Wrapper for <see cref="TotalStationDriverBase.Measure" />.
        /// </summary>
        /// <param name="measurement_type">Measure mode type e.g. EDM_Automatic_Precise</param>
        /// <param name="ha">Horizontal angle</param>
        /// <param name="va">Vertical angle</param>
        /// <param name="sd">
        ///     If not null then this is the SDev to be used.
        ///     If null then use device default.
        /// </param>
        [CallableMethod(1)]
        public void Measure(string measurement_type, out double ha, out double va, out double? sd)
        {
            // Out parameters must be assigned before the method can leave. On failure these
            // defaults are never seen, because HandleExceptions throws.
            sd = null;
            ha = 0;
            va = 0;
            var msr = _sensor.GetInterface<ISsiMeasurement>();

            //define a list that can hold measurement parameters
            var param_list = new List<IMeasurementParameter>();
            // Enum.Parse needs an exact, case-sensitive enum member name such as
            // "EDM_Automatic_Precise". An unknown name throws ArgumentException here, outside the
            // try, so it reaches the caller without the HandleExceptions mapping.
            var meas_type = (MeasurementType)Enum.Parse(typeof(MeasurementType), measurement_type);
            //add parameters that are supported and have been defined

            if (meas_type == MeasurementType.EDM_Automatic_Precise && _sdev != null)
            {
                // A precision parameter is added only for EDM_Automatic_Precise and only after
                // SetSDevForSingleMeasurement has stored a value. The request is clamped into the
                // device's limits: with limits 0.001 and 0.01, a request of 0.0005 becomes 0.001
                // and 0.05 becomes 0.01. Unlike BeginMeasure, the supported parameter types are
                // not listed first.
                var prec_param = (IMeasurementParameterDistancePrecision)msr.CreateMeasurementParameter(MeasurementParameterType.DistancePrecision);
                var sdev = Math.Min(_sdev.Value, prec_param.StandardDeviationMaxLimit);
                sdev = Math.Max(sdev, prec_param.StandardDeviationMinLimit);
                prec_param.StandardDeviation = sdev;
                param_list.Add(prec_param);
            }

            // With no precision parameter the array is empty, and the device uses its defaults for
            // this measurement type.
            var settings = new MeasurementSettings(meas_type, param_list.ToArray());

            try
            {
                //call the driver method
                var observation_container = msr.Measure(settings);

                // Angles are read from every result, but the distance is optional: sd stays null
                // when the container holds no distance observation.
                var angle_observation = observation_container.GetObservation<IAngleObservation>();

                ha = angle_observation.Angles.HorizontalAngle;
                va = angle_observation.Angles.VerticalAngle;


                //get the distance if one has been measured
                //if no measurement has been made then sd not set
                if (observation_container.HasObservation<IDistanceObservation>())
                {
                    var dist_observation = observation_container.GetObservation<IDistanceObservation>();
                    sd = dist_observation.SlopeDistance;
                }
            }
            catch (Exception e)
            {
                // HandleExceptions always throws, so the caller gets an Exception whose message is
                // the mapped code, for example "NoTarget:: ..." for a missing target.
                HandleExceptions(e);
            }
        }

        /// <summary>
        ///     Wrapper for <see cref="TotalStationDriverBase.SetDR" />.
        /// </summary>
        [CallableMethod(2)]
        public void SetDR()
        {
            try
            {
                // Creates a fresh direct-reflector target with library defaults and makes it
                // current. _is_setting_target is not raised here, so any TargetChanged this causes
                // is forwarded by OnTargetChanged.
                var targets = _sensor.GetInterface<ISsiTargets>();
                var target = targets.CreateTarget(TargetType.DirectReflectorTarget);
                targets.SetTarget(target);
            }
            catch (Exception e)
            {
                HandleExceptions(e);
            }
        }


        ///// <summary>
        ///// Wrapper for <see cref="TotalStationDriverBase.BeginIdleAngles"/>.
        ///// </summary>
        [CallableMethod(3)]
        public Boolean BeginIdleAngles()
        {
            // There is no try/catch here, so a missing interface or a library error reaches the
            // caller unmapped. The method returns true whenever the start call returns. The angles
            // then arrive through the IdleAnglesChanged handler hooked in Setup, which throttles
            // them.
            var idle = _sensor.GetInterface<ISsiIdleAngles>();
            idle.StartStreamingIdleAngles();
            return true;
        }

        ///// <summary>
        ///// Wrapper for <see cref="TotalStationDriverBase.EndIdleAngles"/>.
        ///// </summary>
        [CallableMethod(4)]
        public void EndIdleAngles()
        {
            //end the idle angles 
            var idle = _sensor.GetInterface<ISsiIdleAngles>();
            // Stops the stream started by BeginIdleAngles. Errors are not passed through
            // HandleExceptions.
            idle.StopStreamingIdleAngles();
        }
        ///// <summary>
        ///// Wrapper for <see cref="TotalStationDriver.CreateDevice"/>.
        ///// </summary>
        public static TrimbleDevice CreateDevice(string driver_path, string driver_name)
        {
            // The driver is looked up by path and name. A null result becomes an exception before
            // any sensor or id is allocated, so no id is used up on that path.
            var driver = DriverManager.Instance.GetDriver(driver_path, driver_name);
            if (driver == null) throw new Exception("Unable to create driver!");


            //create a new driver object
            var sensor = driver.CreateSensor();
            //get the next device id
            var device_id = GetNextDeviceID();

            //create the object - always pass the instance
            var dev_obj = new TrimbleDevice(device_id, sensor);

            // The registry write shares _lock_obj with GetNextDeviceID and GetDevice, so a lookup
            // never sees the dictionary mid-update. The sensor is not connected yet; a Connect
            // method must be called before any other wrapper.
            lock (_lock_obj)
                _devices[device_id] = dev_obj;

            // The caller gets the same instance that GetDevice(dev_obj.ID) later returns.
            return dev_obj;
        }

        /// <summary>
        /// Control whether we need do idle angle processing
        /// </summary>
        private Boolean _stream_idle_angle = true;
        /// <summary>
        /// Control whether we need to fire a target changed event through the bridge or if it is because we have set the target.
        /// </summary>
        private Boolean _is_setting_target = false;

        /// <summary>
        /// The only handle to the instrument. Every wrapper asks it for the needed SSI interface on
        /// each call instead of caching interfaces.
        /// </summary>
        private ISensor _sensor = null;
        /// <summary>
        /// Starts at DateTime.MinValue so the first idle-angle event always passes the throttle in
        /// Setup.
        /// </summary>
        private DateTime _last_idle_angle = DateTime.MinValue;

        /// <summary>
        ///     Straightforward constructor.
        /// </summary>
        /// <param name="sensor"></param>
        /// <param name="id"></param>
        internal TrimbleDevice(int id, ISensor sensor)
        {
            // Only stores the id and sensor. No events are hooked until a Connect method calls
            // Setup.
            ID = id;
            _sensor = sensor;
        }

        /// <summary>
        ///     Sets up the events.
        /// </summary>
        void Setup()
        {
            // Runs after a connection is made and adds handlers each time it runs. Each interface
            // is null-checked because a sensor may not offer it; a missing one just leaves that
            // event unhooked.
            var targets = _sensor.GetInterface<ISsiTargets>();
            if (targets != null)
            {
                targets.TargetChanged += OnTargetChanged;
            }

            var ang = _sensor.GetInterface<ISsiIdleAngles>();
            if (ang != null)
            {
                // Idle angles are forwarded only while _stream_idle_angle is true, meaning the
                // tracking handler last saw a state other than "Tracking". They are also forwarded
                // at most once per STREAMING_INTERVAL_MS.
                ang.IdleAnglesChanged += (sender, args) =>
                {
                    if (_stream_idle_angle)
                    {
                        // The lock makes the read-compare-update of _last_idle_angle a single
                        // step, so two events arriving together cannot both pass. With the 100 ms
                        // interval, events at 0, 40 and 110 ms go like this: the first passes; the
                        // one at 40 ms is dropped (40 < 100) without moving the timestamp; the one
                        // at 110 ms passes.
                        lock (this)
                        {
                            var now = DateTime.Now;
                            var delt = now - _last_idle_angle;
                            if (delt.TotalMilliseconds < STREAMING_INTERVAL_MS) return;
                            _last_idle_angle = now;
                        }
                        // The message is built outside the lock. PopulateStandardStreamingFields
                        // queries the sensor for tracking and target state on every forwarded
                        // event.
                        var msg = new IdleAnglesMessage { ha = args.Angles.HorizontalAngle, va = args.Angles.VerticalAngle };
                        PopulateStandardStreamingFields(msg);
                        if (StreamMessageReady != null) StreamMessageReady(msg);
                    }
                };
            }

            var track = _sensor.GetInterface<ISsiTracking>();
            if (track != null)
            {
                track.TrackingStateChanged += (sender, args) =>
                {
                    // The state is compared by its enum name as text. Only a state named exactly
                    // "Tracking" stops idle-angle streaming; any other state switches it back on.
                    var state = args.TrackingState;
                    LogMessage("Tracking state is now " + state.ToString(), false);
                    _stream_idle_angle = (state.ToString() != "Tracking");
                };
                track.NewTrackingObservations += (sender, args) =>
                {
                    // Uses the same angle and distance extraction as Measure: sd stays null unless
                    // the container carries a distance observation. Tracking observations are not
                    // throttled like idle angles.
                    Nullable<double> sd = null;
                    var observation_container = args.GetMeasurement();
                    var angle_observation = observation_container.GetObservation<IAngleObservation>();

                    var hz = angle_observation.Angles.HorizontalAngle;
                    var vert = angle_observation.Angles.VerticalAngle;

                    //get the distance if one has been measured
                    //if no measurement has been made then sd not set
                    if (observation_container.HasObservation<IDistanceObservation>())
                    {
                        var dist_observation = observation_container.GetObservation<IDistanceObservation>();
                        sd = dist_observation.SlopeDistance;
                    }

                    //send upstream
                    var msg = new TrackingMeasureMessage { ha = hz, va = vert, sd = sd };
                    // Each tracking message is stamped with the tracking and target state current
                    // when it is sent.
                    PopulateStandardStreamingFields(msg);
                    if (StreamMessageReady != null)
                        StreamMessageReady(msg);
                };
            }
        }

        /// <summary>
        ///     Wrapper for <see cref="TrimbleTotalStationDevice.PopulateStandardStreamingFields(DalbeRia.StreamMessages.StreamMessage,bool)" />.
        /// </summary>
        /// <param name="msg">Message to fill.</param>
        private void PopulateStandardStreamingFields(StreamMessage msg)
        {
            // tracking_state is left unset when the sensor has no tracking interface.
            var track = _sensor.GetInterface<ISsiTracking>();
            if (track != null) msg.tracking_state = track.TrackingState.ToString();

            var targets = _sensor.GetInterface<ISsiTargets>();
            // target_state and working_mode are filled only for advanced prism targets. Other
            // targets leave those fields at the message's defaults.
            var target = targets.GetTarget();
            if (target is IPrismAdvancedTarget)
            {
                var tmp = (IPrismAdvancedTarget)target;
                msg.target_state = tmp.State.ToString();
                msg.working_mode = tmp.WorkingMode.ToString();
            }

            // "Active" is reported only for the three target interfaces tested here. Every other
            // target, including a null one, reports "Passive".
            if (target is ITrimble360Target || target is ITrimbleMultiTrackTarget || target is ITrimbleActiveTrack360Target)
            {
                msg.active = "Active";
            }
            else
            {
                msg.active = "Passive";
            }
        }

        /// <summary>
        ///     Wrapper for <see cref="TrimbleTotalStationDevice.PopulateStandardStreamingFields(DalbeRia.StreamMessages.StreamMessage,bool)" />.
        /// </summary>
        /// <param name="msg">Message to fill.</param>
        private void PopulateStandardStreamingFieldsNotTracking(StreamMessage msg)
        {
            // Fills fixed values without touching the sensor, so OnTargetChanged can report
            // without querying the instrument.
            msg.tracking_state = "NotTracking";
            msg.target_state = "Unlocked";
        }

        void LogMessage(string msg, bool is_error)
        {
            // Forwards to MessageLogged subscribers. When none are attached, the text is dropped.
            if (MessageLogged != null) MessageLogged(msg, is_error);
        }
        #region Device Fields
        /// <summary>
        /// Minimum gap in milliseconds between forwarded idle-angle messages, checked in the
        /// IdleAnglesChanged handler.
        /// </summary>
        private const int STREAMING_INTERVAL_MS = 100;

        /// <summary>
        /// Holds the last id handed out. _lock_obj guards both this counter and _devices.
        /// </summary>
        private static int _device_id = 0;
        private static object _lock_obj = new object();
        /// <summary>
        /// Increments before returning under the lock, so the first device gets 1 and ids are not
        /// repeated within the process.
        /// </summary>
        internal static int GetNextDeviceID()
        {
            lock (_lock_obj)
            {
                _device_id++;
                return _device_id;
            }
        }

        public int ID { get; private set; }

        /// <summary>
        /// Maps ids to every wrapper built by CreateDevice. Nothing in this class removes entries.
        /// </summary>
        private static Dictionary<int, TrimbleDevice> _devices = new Dictionary<int, TrimbleDevice>();
        public static TrimbleDevice GetDevice(int id)
        {
            lock (_lock_obj)
            {
                // An unknown id gives null rather than an exception, so callers must check the
                // result.
                if (_devices.ContainsKey(id)) return _devices[id];
                return null;
            }
        }
        #endregion
        #region SSI Exception Handling

        /// <summary>
        ///     Adds inner exception information to base.
        /// </summary>
        /// <param name="e">The base exception.</param>
        /// <returns>Exception rolled into a string.</returns>
        public static string AddFullExceptionMessage(SsiException e)
        {
            // The result starts with ": " and the outer message, then walks the whole
            // InnerException chain, adding each message followed by a newline. With outer "A" and
            // inner "B" the result is ": AB" plus a newline, because no separator goes before the
            // first inner message.
            var msg = ": " + e.Message;

            for (Exception ie = e.InnerException; ie != null; ie = ie.InnerException)
                msg += ie.Message + Environment.NewLine;
            return msg;
        }


        /// <summary>
        ///     Handles exceptions thrown
        /// </summary>
        /// <param name="e">The caught exceptions</param>
        /// <exception cref="Exception"></exception>
        public static void HandleExceptions(Exception e)
        {
            // Picks the SSI mapping or the standard one by runtime type, then throws
            // unconditionally. Callers that must carry on have to catch, as
            // HandleStreamingExceptions does.
            var msg = "";

            if (e is SsiException)
                msg = HandleSSIExceptions((SsiException)e);
            else
                msg = HandleStandardExceptions(e);
            throw new Exception(msg);
        }

        /// <summary>
        ///     Transform <see cref="SsiException" />s into error messages.
        /// </summary>
        /// <param name="e">The <see cref="SsiException">exception</see> to process.</param>
        /// <returns>A string that captures the message that needs been returned.</returns>
        public static string HandleSSIExceptions(SsiException e)
        {
            // The branches are tested in order, and `is` also matches derived types. A type
            // deriving from one tested earlier takes the earlier branch, so a new case must go
            // above any base class it derives from.
            var msg = "";

            //need to check the most specialised first - go all the way to the top of the tree
            if (e is Trimble.Ssi.Interfaces.TotalStation.Targets.NoTargetException)
            {
                msg = "NoTarget";
            }
            else if (e is NotConnectedException)
            {
                msg = "NotConnected";
            }
            else if (e is SensorBusyException)
            {
                msg = "SensorBusy";
            }
            else if (e is Trimble.Ssi.OperationCanceledException)
            {
                // Cancellation keeps the exception's own message instead of a fixed code.
                msg = e.Message;
            }
            else if (e is OperationNotSupportedException)
            {
                msg = "OperationNotSupported";
            }
            else if (e is OperationTimeoutException)
            {
                msg = "OperationTimeout";
            }
            else if (e is Trimble.Ssi.Interfaces.TotalStation.Targets.TargetLostException)
            {
                msg = "TargetLost";
            }
            else if (e is Trimble.Ssi.Interfaces.TotalStation.Targets.NoTargetConfiguredException)
            {
                msg = "NoTargetConfigured";
            }
            else if (e is Trimble.Ssi.Interfaces.TotalStation.Targets.TargetNotSupportedException)
            {
                msg = "TargetNotSupported";
            }
            else if (e is Trimble.Ssi.Interfaces.TotalStation.Targets.WrongTargetIdException)
            {
                msg = "WrongTargetId";
            }
            else if (e is Trimble.Ssi.Connection.InstrumentInUseException)
            {
                msg = "InstrumentInUse";
            }
            else if (e is SensorException)
            {
                msg = "Sensor";
            }
            else if (e is DriverException)
            {
                msg = "Driver";
            }
            else if (e is AlreadyConnectedException)
            {
                msg = "AlreadyConnected";
            }
            else if (e is AuthorizationException)
            {
                msg = "Authorization";
            }
            else if (e is ConnectionException)
            {
                msg = "Connection";
            }
            else if (e is InvalidMeasurementException)
            {
                // msg is empty here, so this gives just the flag name. The flags are tested in
                // this order, so an exception with several set reports only the first.
                var ime = (InvalidMeasurementException)e;
                if (ime.IsStdDevNotReached)
                {
                    msg =msg + "StdDevNotReached";
                }
                else if (ime.IsTiltOutOfRange)
                {
                    msg =msg + "TiltOutOfRange";
                }
                else if (ime.IsWrongTargetDistance)
                {
                    msg =msg + "WrongTargetDistance";
                }
                else
                {
                    msg =msg + "unknown error";
                }
            }
            else
            {
                // Unrecognised SSI types carry the runtime type name and message. Because the
                // chain is appended below, the message appears twice: "Unknown exception type T -
                // M:: M".
                msg = "Unknown exception type " + e.GetType().ToString() + " - " + e.Message;
            }

            // Every branch gets the inner chain appended. A NotConnectedException with message "X"
            // and no inner exception ends as "NotConnected" + ":" + ": X" = "NotConnected:: X".
            msg = msg + ":" + AddFullExceptionMessage(e);

            return msg;


        }

        /// <summary>
        /// Handle the standard exceptions
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        public static string HandleStandardExceptions(Exception e)
        {
            var msg = "";
            // ArgumentNullException derives from ArgumentException, so it must be tested first. A
            // null ParamName concatenates as empty, giving " has a null value".
            if (e is ArgumentNullException)
            {
                var tmp = (ArgumentNullException)e;
                msg = tmp.ParamName + " has a null value";
            }
            else if (e is ArgumentException)
            {
                var tmp = (ArgumentException)e;
                msg = tmp.ParamName + " has an invalid value";
            }
            else
            {
                // These two exact texts pass through unchanged. Any other non-SSI exception
                // becomes "Unknown exception type <type> - <message>"; for example,
                // SetTargetType's throw gives "Unknown exception type System.Exception -
                // Unsupported measure mode!".
                if (e.Message == "Locked:OnTargetChanged" || e.Message == "Unlocked:OnTargetChanged")
                {
                    msg = e.Message;
                }
                else
                {

                    msg = "Unknown exception type " + e.GetType().ToString() + " - " + e.Message;
                }
            }
            return msg;


        }
        #endregion

        /// <summary>
        ///     Wrapper for <see cref="TrimbleTotalStationDevice.Connect(DalbeRia.ConnectionTypes)" />.
        ///     Uses <see cref="Connection.ConnectionTypes.USB" />.
        /// </summary>
        public void ConnectUSB()
        {
            //define the connection type required
            var ct = ConnectionType.UsbTcp;

            //create a new connection settings object and
            var conn_settings = new ConnectionSettings(ct);

            //connect to the device and throw an exception if error
            try
            {
                // If Connect fails, HandleExceptions throws, so Setup below runs only after a
                // successful connection.
                _sensor.Connect(conn_settings);
            }
            catch (Exception e)
            {
                //pretty print the exception
                HandleExceptions(e);
            }

            //finally set up further events
            Setup();
        }


        /// <summary>
        ///     Wrapper for <see cref="TrimbleTotalStationDevice.Connect(DalbeRia.ConnectionTypes)" />.
        ///     Uses <see cref="Connection.ConnectionTypes.BT" />.
        /// </summary>
        public void ConnectBluetooth(int port)
        {
            //define the connection type required
            try
            {
                // Unlike the USB path, the whole sequence including Setup sits inside the try. A
                // failure in Setup is therefore also reported through HandleExceptions.
                var ct = ConnectionType.BluetoothVirtual;
                    var cps = _sensor.CreateConnectionParameter(ConnectionParameterType.Bluetooth);
                
                
                // A null parameter means the sensor could not create a Bluetooth connection
                // parameter. The exception raised here is mapped by the catch below to "Unknown
                // exception type System.Exception - ...".
                if (null == cps)
                {
                    throw new Exception(
                        "No suitable bluetooth connection available, hardware compatibility issues?");
                }
            
            //connection type requires some further parameters
            
                var ls = new List<IConnectionParameter> { cps };
                //create a new connection settings object and
                var conn_settings = new ConnectionSettings(ct, ls);

                // The port goes into the parameter held by conn_settings after the settings object
                // was built. The write is skipped if the settings expose no Bluetooth parameter of
                // that type, and the connection is then tried with its defaults.
                var btparams = conn_settings.GetParameter
                    <IConnectionParameterBluetoothSettings>();

                if (btparams != null)
                {
                    btparams.Port = port;
                }
            //connect to the device and throw an exception if an error
           
                _sensor.Connect(conn_settings);
                //finally set up further events
                Setup();
            }
            catch (Exception e)
            {
                //pretty print the exception
                HandleExceptions(e);
            }
            
            
        }

        /// <summary>
        /// Parameter creation and configuration happen outside any try, so errors there reach the
        /// caller unmapped. Only Connect failures are rewrapped, with a fixed prefix and without
        /// HandleExceptions.
        /// </summary>
        public void ConnectBluetoothRadio(int port, int channel, int networkid)
        {
            //define the connection type required
            var ct = ConnectionType.BluetoothRadioVirtual;

            //connection type requires some further parameters
            var cps = _sensor.CreateConnectionParameter(ConnectionParameterType.BluetoothRadio);
            var ls = new List<IConnectionParameter> { cps };
            //create a new connection settings object and
            var conn_settings = new ConnectionSettings(ct, ls);

            // Channel, network id and port are applied only when the settings expose
            // radio-over-Bluetooth parameters. Otherwise the connection is attempted with the
            // parameter's defaults.
            var btparams = conn_settings.GetParameter
                <IConnectionParameterBluetoothRadioSettings>();

            if (btparams != null)
            {
                btparams.Channel = channel;
                btparams.NetworkId = networkid;
                // Using the ComPort parameter as COM port measurement.
                var tmp2 = (IBluetoothParameterComPort)btparams.BluetoothParameter;
                tmp2.Port = port;
            }

            //connect to the device and throw an exception if an error
            try
            {
                _sensor.Connect(conn_settings);
            }
            catch (Exception e)
            {
                // Only e.Message is kept. The SSI code mapping and inner exceptions are lost, so
                // callers see "Unable to connect to device! Error :- ..." instead of codes such as
                // "NotConnected".
                throw new Exception("Unable to connect to device! Error :- " + e.Message);
            }

            //finally set up further events
            Setup();
        }

        /// <summary>
        /// Follows the same sequence as ConnectBluetoothRadio, but the port is set directly on the
        /// radio settings rather than on a nested Bluetooth parameter.
        /// </summary>
        public void ConnectRadio(int port, int channel, int networkid)
        {
            //define the connection type required
            var ct = ConnectionType.RadioVirtual;

            //connection type requires some further parameters
            var cps = _sensor.CreateConnectionParameter(ConnectionParameterType.Radio);
            var ls = new List<IConnectionParameter> { cps };
            //create a new connection settings object and
            var conn_settings = new ConnectionSettings(ct, ls);

            var btparams = conn_settings.GetParameter
                <IConnectionParameterRadioSettings>();

            if (btparams != null)
            {
                btparams.Channel = channel;
                btparams.NetworkId = networkid;
                btparams.Port = port;
            }

            //connect to the device and throw an exception if an error
            try
            {
                // As in ConnectBluetoothRadio, a failure is rethrown with the fixed prefix, and
                // Setup is reached only when Connect returns.
                _sensor.Connect(conn_settings);
            }
            catch (Exception e)
            {
                throw new Exception("Unable to connect to device! Error :- " + e.Message);
            }

            //finally set up further events
            Setup();
        }

        /// <summary>
        ///     Wrapper for <see cref="IPowerConfiguration.PowerSource" />.
        /// </summary>
        /// <param name="power_source">Out parameter with all extracted values from interface.</param>
        [CallableMethod(7)]
        public void GetPowerSource(out PowerSourceInfo power_source)
        {
            // The result object is created inside the try, so it is non-null whenever the method
            // returns normally.
            power_source = null;
            try
            {
                power_source = new PowerSourceInfo();
                var power = _sensor.GetInterface<ISsiPower>();
                var source = power.CurrentPowerSource;
                // The name is filled for every source. type and the battery fields are filled only
                // for the two recognised kinds, so any other source returns with them at their
                // defaults.
                power_source.name = source.Name;
                //logic should agree with TotalStation.CS
                if (source is IExternalPower)
                {
                    power_source.type = "external";
                }
                else if (source is IInternalBattery)
                {
                    var intbat = (IInternalBattery)source;
                    power_source.type = "internal";
                    power_source.battery_state = intbat.State.ToString();
                    power_source.level = intbat.Level;
                    power_source.charging_state = intbat.ChargingState.ToString();
                }
            }
            catch (Exception e)
            {
                HandleExceptions(e);
            }
        }

        /// <summary> 
        ///     Wrapper for <see cref="ITrackLight.State" />.
        /// </summary>
        /// <param name="light_state">Track light state "On" or "Off"</param>
        [CallableMethod(8)]
        public void SetTrackLightConfiguration(string light_state)
        {
            try
            {
                var tl = _sensor.GetInterface<ISsiTrackLight>();
                if (null == tl) throw new Exception("No track light interface available!");
                // Only the exact, case-sensitive text "On" switches the light on. Anything else,
                // including null or "on", switches it off.
                if (light_state == "On") tl.SetTrackLightState(TrackLightState.On);
                else tl.SetTrackLightState(TrackLightState.Off);
            }
            catch (Exception e)
            {
                HandleExceptions(e);
            }
        }

        [CallableMethod(9)]
        public void SetLaserPointer(bool turn_on)
        {
            try
            {
                // Only direct-reflector and Minu targets are changed; for any other current target
                // the call returns quietly. The current target is modified and set back without
                // raising _is_setting_target, so a resulting TargetChanged is forwarded.
                var targets = _sensor.GetInterface<ISsiTargets>();
                var target = targets.GetTarget();
                if (target.TargetType != TargetType.DirectReflectorTarget
                    && target.TargetType != TargetType.MinuTarget) return;
                var tmp = target as IDirectReflexTarget;
                tmp.UseLaserPointer = turn_on;
                targets.SetTarget(target);
            }
            catch (Exception e)
            {
                HandleExceptions(e);
            }
        }

        [CallableMethod(10)]
        public void SetTiltCompensator(bool turn_on)
        {
            try
            {
                //ITiltCompensator.EnableCompensator sets AND stores the value onto the sensor
                var tilt = _sensor.GetInterface<ISsiTiltCompensator>();
                // A missing compensator reaches the caller as "Unknown exception type
                // System.Exception - No compensator available!" through HandleExceptions.
                if (tilt == null) throw new Exception("No compensator available!");
                if (turn_on) tilt.EnableCompensator();
                else tilt.DisableCompensator();
            }
            catch (Exception e)
            {
                HandleExceptions(e);
            }
        }




        /// <summary>
        ///     Wrapper for <see cref="TargetChanged" />.
        /// </summary>
        private void OnTargetChanged(object sender, TargetChangedEventArgs e)
        {
            // Ignored while SetTargetType is applying a target, so only changes from elsewhere
            // reach subscribers. The message carries the fixed NotTracking/Unlocked fields rather
            // than querying the sensor.
            if (_is_setting_target) return;
            try
            {
             var msg= new TargetChangedMessage();
                PopulateStandardStreamingFieldsNotTracking(msg);
                if (StreamMessageReady != null) StreamMessageReady(msg);

           }catch(Exception ee)
                { 
                // Errors become an Ok=false StreamMessage instead of escaping into the library's
                // event dispatch.
                HandleStreamingExceptions(ee);
            }
        }

        /// <summary>
        ///     Wrapper for <see cref="TotalStationDriver.SetTargetType" />.
        ///     Only certain targets are supported.
        /// </summary>
        /// <param name="target_type_int">Type of target to set</param>
        /// <param name="prism_channel_id">For prisms set the current channel</param>
        /// <param name="working_mode">One of the allowable prism working modes</param>
        [CallableMethod(11)]
        public void SetTargetType(int target_type_int, int prism_channel_id, int working_mode)
        {
            try
            {
                var targets = _sensor.GetInterface<ISsiTargets>();
                // The int is cast to the enum without a range check. An unsupported or undefined
                // value is filtered by IsSupported just below and returns without error or change.
                var target_type = (TargetType)target_type_int;

                if (!targets.IsSupported(target_type))
                {
                    return;
                }
                var target = targets.CreateTarget(target_type);

                // Prism360.
                if (target_type == TargetType.Prism360Target)
                {
                    // Every SetTarget here is wrapped by raising _is_setting_target, so
                    // OnTargetChanged ignores the event it raises. The finally below clears the
                    // flag again if SetTarget throws.
                    _is_setting_target = true;
                    targets.SetTarget(target);
                    _is_setting_target = false;
                    return;
                }

                // DR.
                if (target_type == TargetType.DirectReflectorTarget)
                {
                    _is_setting_target = true;
                    targets.SetTarget(target);
                    _is_setting_target = false;
                    return;
                }

                // Prism_1800 does not work?.
                if (target_type == TargetType.Prism360Finder1800Target)
                {
                    _is_setting_target = true;
                    targets.SetTarget(target);
                    _is_setting_target = false;
                    return;
                }


                // GlassPlate.
                if (target_type == TargetType.GlassPlateTarget)
                {
                    // working_mode is cast to WorkingMode unchecked. GlassPlate,
                    // TrimbleActiveTrack360 and PrismRound take only the mode, while Prism360,
                    // DirectReflector and Prism360Finder1800 above take no settings.
                    var glass_plate = (IPrismAdvancedTarget)target;
                    glass_plate.WorkingMode = (WorkingMode)working_mode;
                    _is_setting_target = true;
                    targets.SetTarget(glass_plate);
                    _is_setting_target = false;
                    return;
                }

                // MultiTrack. 
                if (target_type == TargetType.MultiTrackTarget)
                {
                    var trt = (IPrismAdvancedTarget)target;
                    trt.WorkingMode = (WorkingMode)working_mode;
                    // MultiTrack, ActiveTrack, MiniPrism and MiniPrism360 also take
                    // prism_channel_id as their target id. GetTargetType reads the id back for
                    // these same four types.
                    var id = (IPrismIdTarget)target;
                    id.TargetId = prism_channel_id;
                    _is_setting_target = true;
                    targets.SetTarget(target);
                    _is_setting_target = false;
                    return;
                }

                // TrimbleActiveTrack360Target.
                if (target_type == TargetType.TrimbleActiveTrack360Target)
                {
                    var track360 = (IPrismAdvancedTarget)target;
                    track360.WorkingMode = (WorkingMode)working_mode;
                    _is_setting_target = true;
                    targets.SetTarget(track360);
                    _is_setting_target = false;
                    return;
                }

                // ActiveTrackTarget.
                if (target_type == TargetType.ActiveTrackTarget)
                {
                    var atrt = (IPrismAdvancedTarget)target;
                    atrt.WorkingMode = (WorkingMode)working_mode;
                    var id = (IPrismIdTarget)target;
                    id.TargetId = prism_channel_id;
                    _is_setting_target = true;
                    targets.SetTarget(target);
                    _is_setting_target = false;
                    return;
                }

                // PrismRound.
                if (target_type == TargetType.PrismRoundTarget)
                {
                    var prism_round = (IPrismAdvancedTarget)target;
                    prism_round.WorkingMode = (WorkingMode)working_mode;
                    _is_setting_target = true;
                    targets.SetTarget(target);
                    _is_setting_target = false;
                    return;
                }

                // PrismMini.
                if (target_type == TargetType.MiniPrismTarget)
                {
                    var prism_mini = (IPrismAdvancedTarget)target;
                    prism_mini.WorkingMode = (WorkingMode)working_mode;
                    var id = (IPrismIdTarget)target;
                    id.TargetId = prism_channel_id;
                    _is_setting_target = true;
                    targets.SetTarget(target);
                    _is_setting_target = false;
                    return;
                }
                // MiniPrism360.
                if (target_type == TargetType.MiniPrism360Target)
                {
                    var prism_mini = (IPrismAdvancedTarget)target;
                    prism_mini.WorkingMode = (WorkingMode)working_mode;
                    var id = (IPrismIdTarget)target;
                    id.TargetId = prism_channel_id;
                    _is_setting_target = true;
                    targets.SetTarget(target);
                    _is_setting_target = false;
                    return;
                }

                // Unsupported target type. No reason why these targets wont work just that
                // we haven't spent time to include here.
                throw new Exception("Unsupported measure mode!");
            }
            catch (Exception e)
            {

                HandleExceptions(e);
            }
            finally
            {
                // Clears the flag on every exit path, including when HandleExceptions throws from
                // the catch.
                _is_setting_target = false;
            }
        }

        /// <summary>
        /// Requested standard deviation for EDM_Automatic_Precise measurements, null until
        /// SetSDevForSingleMeasurement is called. Nothing in this class clears it, so it applies to
        /// every later Measure and BeginMeasure.
        /// </summary>
        private double? _sdev;

        [CallableMethod(12)]
        public void SetSDevForSingleMeasurement(double sd)
        {
            try
            {
                // Stored as given. Clamping to the device's limits happens each time a measurement
                // is built.
                _sdev = sd;
            }
            catch (Exception e)
            {
                HandleExceptions(e);
            }
        }

        /// <summary>
        ///     Wrapper for <see cref="TotalStationDriver.GetTargetType" />.
        ///     Two out parameters are populated.
        /// </summary>
        /// <param name="target_type_int">Type of target - select from <see cref="TargetTypes" /></param>
        /// <param name="prism_channel_id">For prisms that have an ID return this</param>
        [CallableMethod(13)]
        public void GetTargetType(out int target_type_int, out int prism_channel_id)
        {
            // No try here, so errors reach the caller unmapped. prism_channel_id stays 0 unless
            // the target is one of the four id-carrying types and also exposes IPrismIdTarget.
            target_type_int = 0;
            prism_channel_id = 0;

            var targets = _sensor.GetInterface<ISsiTargets>();
            var target = targets.GetTarget();
            var target_type = target.TargetType;
            target_type_int = (int)target_type;

            if (target_type == TargetType.MiniPrismTarget || target_type == TargetType.MiniPrism360Target ||
                target_type == TargetType.MultiTrackTarget || target_type == TargetType.ActiveTrackTarget)
            {
                if (target is IPrismIdTarget)
                {
                    var id = (IPrismIdTarget)target;
                    prism_channel_id = id.TargetId;
                }
            }
        }

        [CallableMethod(14)]
        public void GetTargetTypes(out string target_type_list)
        {
            target_type_list = null;
            try
            {
                var targets = _sensor.GetInterface<ISsiTargets>();
                // Builds a space-separated list of quoted enum names with a trailing space: types
                // A and B give "A" "B" followed by a space. With no supported types the output
                // stays null.
                var supported_target_types = targets.ListSupportedTargetTypes();
                var supported_target_types_list = supported_target_types.ToList();
                foreach (var type in supported_target_types_list)
                {
                    target_type_list = target_type_list + "\"" + type.ToString() + "\" ";
                }
            }
            catch (Exception e)
            {

                HandleExceptions(e);
            }
        }

        /// <summary>
        ///     Wrapper for <see cref="TotalStationDriverBase.StartTracking" />.
        /// </summary>
        /// <param name="tracking_mode">
        ///     Tracking mode is an enum constructed from the permitted string e.g. Trimble.Tracking.Idle
        ///     etc
        /// </param>
        [CallableMethod(15)]
        public void StartTracking(int tracking_mode)
        {
            try
            {
                var trk = _sensor.GetInterface<ISsiTracking>();
                // tracking_mode is cast to TrackingMode unchecked. Results arrive through the
                // tracking handlers hooked in Setup, which also stop idle-angle streaming while
                // the state is "Tracking".
                trk.StartTracking((TrackingMode)tracking_mode);
            }
            catch (Exception e)
            {

                HandleExceptions(e);
            }
        }


        /// <summary>
        ///     Wrapper for <see cref="TotalStationDriverBase.StopTracking" />.
        /// </summary>
        [CallableMethod(16)]
        public void StopTracking()
        {
            try
            {
                var trk = _sensor.GetInterface<ISsiTracking>();
                // Once the state leaves "Tracking", the TrackingStateChanged handler switches
                // idle-angle streaming back on.
                trk.StopTracking();

            }
            catch (Exception e)
            {

                HandleExceptions(e);
            }
        }



        /// <summary>
        ///     Wrapper for <see cref="TotalStationDriverBase.Measure" />.
        /// </summary>
        /// <param name="measurement_type">Measure mode type e.g. EDM_Automatic_Precise</param>
        [CallableMethod(17)]
        public void BeginMeasure(string measurement_type)
        {
            var msr = _sensor.GetInterface<ISsiMeasurement>();

            //define a list that can hold measurement parameters
            var param_list = new List<IMeasurementParameter>();
            // As in Measure, an unknown name throws here, outside the try, and is not mapped.
            var meas_type = (MeasurementType)Enum.Parse(typeof(MeasurementType), measurement_type);
            //add parameters that are supported and have been defined

            if (meas_type == MeasurementType.EDM_Automatic_Precise && _sdev != null)
            {
                // Here the precision parameter is added only when the device lists at least one
                // supported parameter type for this measurement type. The clamp into the device's
                // limits is the same as in Measure.
                var msr_params = msr.ListSupportedMeasurementParameterTypes(meas_type);
                var msr_params_list = msr_params.ToList();
                if (msr_params_list.Count > 0)
                {
                    var prec_param = (IMeasurementParameterDistancePrecision)
                        msr.CreateMeasurementParameter(MeasurementParameterType.DistancePrecision);
                    var sdev = Math.Min(_sdev.Value, prec_param.StandardDeviationMaxLimit);
                    sdev = Math.Max(sdev, prec_param.StandardDeviationMinLimit);
                    prec_param.StandardDeviation = sdev;
                    param_list.Add(prec_param);
                }
            }

            var settings = new MeasurementSettings(meas_type, param_list.ToArray());

            // Only errors raised while starting are thrown here. The result is delivered later by
            // HandleMeasure as a MeasureMessage on StreamMessageReady.
            try
            {
                //call the driver method
                msr.BeginMeasure(settings, HandleMeasure);
            }
            catch (Exception e)
            {
                HandleExceptions(e);
            }
        }

        /// <summary>
        ///     Wrapper for <see cref="TrimbleTotalStationDevice.ChangeFace" />.
        /// </summary>
        [CallableMethod(18)]
        public void ChangeFace()
        {
            try
            {
                var sface = _sensor.GetInterface<ISsiFace>();
                // The synchronous form. BeginChangeFace starts the same operation and reports
                // through a ChangeFaceMessage.
                sface.ChangeFace();
            }
            catch (Exception e)
            {

                HandleExceptions(e);
            }
        }


        /// <summary>
        ///     Wrapper for <see cref="HandleChangeFace" />.
        /// </summary>
        /// <param name="face">Face 1 or Face 2</param>
        [CallableMethod(19)]
        public void GetFace(out string face)
        {
            face = null;
            try
            {
                var sface = _sensor.GetInterface<ISsiFace>();
                var f = (int)sface.GetFace();
                // The face enum is compared by numeric value: 0 gives "Face1" and any other value
                // "Face2".
                face = (f == 0 ? "Face1" : "Face2");
            }
            catch (Exception e)
            {

                HandleExceptions(e);
            }
        }

        [CallableMethod(20)]
        public void GetSupportedJoystickTurnTypes(out string turntypes)
        {
            turntypes = null;
            try
            {
                var joy = _sensor.GetInterface<ISsiJoystick>();
                var joy_types = joy.ListSupportedTurnTypes();
                var joy_types_list = joy_types.ToList();
                foreach (var type in joy_types_list)
                {
                    // Uses the same quoted, space-separated format as GetTargetTypes; the output
                    // is null when the list is empty.
                    turntypes += "\"" + type + "\" ";
                }
            }
            catch (Exception e)
            {

                HandleExceptions(e);
            }
        }

        /// <summary>
        ///     Wrapper for <see cref="TrimbleTotalStationDevice.JoystickTurn(string,int,int,int)" />.
        /// </summary>
        /// <param name="turn_type">Left, Right, Up, Down - strictly these are in device coordinates.</param>
        /// <param name="speed">
        ///     The complete device range is <see cref="Trimble.Ssi.Interfaces.Joystick.IJoystickTurnPresetDirection.MinimumSpeed" /> to
        ///     <see cref="Trimble.Ssi.Interfaces.Joystick.IJoystickTurnPresetDirection.MaximumSpeed" />.
        ///     With 0 being the slowest and 100 being the fastest.
        /// </param>
        [CallableMethod(21)]
        public void JoystickTurn(string turn_type, int speed)
        {
            try
            {
                var joy = _sensor.GetInterface<ISsiJoystick>();
                var turn = joy.CreateTurn(JoystickTurnType.PresetDirection);
                if (turn is IJoystickTurnPresetDirection)
                {
                    var dir = (IJoystickTurnPresetDirection)turn;

                    // speed is a percentage of the device's MaximumSpeed: with a maximum of 200,
                    // speed 50 gives 200 * 50 / 100 = 100. An unrecognised turn_type leaves Preset
                    // as CreateTurn made it.
                    var jspeed = dir.MaximumSpeed;
                    if (turn_type == "Left") dir.Preset = DirectionPreset.Left;
                    else if (turn_type == "Right") dir.Preset = DirectionPreset.Right;
                    else if (turn_type == "Up") dir.Preset = DirectionPreset.Up;
                    else if (turn_type == "Down") dir.Preset = DirectionPreset.Down;

                    dir.Speed = jspeed * speed / 100;
                }
                // Runs even when the created turn is not a preset-direction turn; direction and
                // speed then keep the values CreateTurn gave.
                joy.StartJoystick(turn);
            }
            catch (Exception e)
            {

                HandleExceptions(e);
            }
        }


        /// <summary>
        ///     Wrapper for <see cref="TrimbleTotalStationDevice.JoystickStop" />.
        /// </summary>
        [CallableMethod(22)]
        public void JoystickStop()
        {
            try
            {
                var joy = _sensor.GetInterface<ISsiJoystick>();
                // Stops whatever movement JoystickTurn started.
                joy.StopJoystick();
            }
            catch (Exception e)
            {

                HandleExceptions(e);
            }
        }



        /// <summary>
        ///     Wrapper for <see cref="IRadioConfiguration.Channel" />
        /// </summary>
        /// <param name="channel">Radio channel</param>
        [CallableMethod(23)]
        public void SetRadioChannel(int channel)
        {
            try
            {
                var radconf = _sensor.GetInterface<ISsiRadioConfiguration>();
                // Builds a new default-mode radio configuration, sets only the channel, and
                // applies it. SetNetworkId does the same for the network id.
                var radparam = radconf.CreateRadioConfiguration(RadioMode.Default);
                radparam.Channel = channel;
                radconf.SetRadioConfiguration(radparam);
            }
            catch (Exception e)
            {

                HandleExceptions(e);
            }
        }


        /// <summary>
        ///     Wrapper for <see cref="IRadioConfiguration.NetworkId" />
        /// </summary>
        /// <param name="networkid">Radio network id</param>
        [CallableMethod(24)]
        public void SetNetworkId(int networkid)
        {
            try
            {
                var radconf = _sensor.GetInterface<ISsiRadioConfiguration>();
                // Same pattern as SetRadioChannel, with only NetworkId assigned on the fresh
                // configuration.
                var radparam = radconf.CreateRadioConfiguration(RadioMode.Default);
                radparam.NetworkId = networkid;
                radconf.SetRadioConfiguration(radparam);
            }
            catch (Exception e)
            {

                HandleExceptions(e);
            }
        }

        /// <summary>
        ///     Wrapper for <see cref="TrimbleTotalStationDevice.TurnToAngle(double,double)" />
        /// </summary>
        /// <param name="horz">Horizontal angle</param>
        /// <param name="vert">Vertical angle</param>
        [CallableMethod(25)]
        public void TurnToAngle(double horz, double vert)
        {
            try
            {
                var servo = _sensor.GetInterface<ISsiServo>();
                var par = servo.CreateTurnToParameter(TurnToParameterType.Angle) as ITurnToParameterAngle;
                // The two angles are passed straight into SphericalAngles, with no unit conversion
                // here.
                par.Angles = new SphericalAngles(horz, vert);
                servo.TurnTo(par);
            }
            catch (Exception e)
            {

                HandleExceptions(e);
            }

        }

        [CallableMethod(26)]
        public void GetTiltObservations(out double sighting_axis, out double trunion_axis)
        {
            sighting_axis = 0;
            trunion_axis = 0;
            try
            {
                var tilt = _sensor.GetInterface<ISsiTilt>();
                // Both outputs come from one tilt reading, so the two axes belong together.
                var obs = tilt.GetTilt();
                sighting_axis = obs.Sighting;
                trunion_axis = obs.Trunnion;
            }
            catch (Exception e)
            {

                HandleExceptions(e);
            }
        }

        [CallableMethod(27)]
        public void GetTrackLightTypeList(out string track_light_type_list)
        {
            track_light_type_list = null;
            try
            {
                var trLight = _sensor.GetInterface<ISsiTrackLight>();
                if (null == trLight)
                {
                    // A missing track-light interface gives the bare text null, unquoted, while
                    // GetSearchTypeList returns it quoted. Otherwise the list uses the quoted,
                    // space-separated format.
                    track_light_type_list = "null";
                    return;
                }
                var track_light_types = trLight.ListSupportedTrackLightStates();
                foreach (var st in track_light_types)
                {
                    track_light_type_list = track_light_type_list + "\"" + st.ToString() + "\" ";
                }
            }
            catch (Exception e)
            {

                HandleExceptions(e);
            }
        }



        /// <summary>
        ///     Wrapper for <see cref="TrimbleTotalStationDevice.Search" />
        /// </summary>
        /// <param name="horz">Horizontal angle</param>
        [CallableMethod(28)]
        public void Search(double horz, double vert)
        {
            try
            {
                var search = _sensor.GetInterface<ISsiSearch>();
                // Uses a relative-angles search parameter. Search is the synchronous form;
                // BeginSearch reports completion through a StreamMessage instead.
                var sp = search.CreateParameter(SearchParameterType.RelativeAngles);
                var spra = sp as ISearchParameterRelativeAngles;
                spra.HorizontalAngle = horz;
                spra.VerticalAngle = vert;
                search.Search(sp);
            }
            catch (Exception e)
            {

                HandleExceptions(e);
            }
        }

        /// <summary>
        ///     Wrapper for <see cref="TotalStationDriver.BeginSearch" />
        /// </summary>
        [CallableMethod(29)]
        public void GetSearchTypeList(out string search_type_list)
        {
            search_type_list = null;
            try
            {
                var search = _sensor.GetInterface<ISsiSearch>();
                if (null == search)
                {
                    // A missing search interface gives "null" in quotes, matching the quoted
                    // format of the list entries.
                    search_type_list = "\"null\"";
                    return;
                }
                var search_types = search.ListSupportedParameterTypes();
                foreach (var st in search_types)
                {
                    search_type_list = search_type_list + "\"" + st.ToString() + "\" ";
                }
            }
            catch (Exception e)
            {

                HandleExceptions(e);
            }
        }

        /// <summary>
        ///     Wrapper for <see cref="TotalStationDriver.BeginSearch" />.
        /// </summary>
        [CallableMethod(30)]
        public void GetRelativeSearchRangeList(out double horizontal_angle_minimum, out double horizontal_angle_maximum,
            out double vertical_angle_minimum, out double vertical_angle_maximum)
        {
            // The outputs keep -0.99E+30 when there is no search interface or no relative-angles
            // parameter. Callers must compare against that value, because that case does not
            // throw.
            horizontal_angle_minimum = -0.99E+30;
            horizontal_angle_maximum = -0.99E+30;
            vertical_angle_minimum = -0.99E+30;
            vertical_angle_maximum = -0.99E+30;
            try
            {
                var search = _sensor.GetInterface<ISsiSearch>();
                if (null == search) return;
                var sp = search.CreateParameter(SearchParameterType.RelativeAngles);
                if (null == sp) return;
                var spr = sp as ISearchParameterRelativeAngles;
                horizontal_angle_minimum = spr.HorizontalAngleMinimum;
                horizontal_angle_maximum = spr.HorizontalAngleMaximum;
                vertical_angle_minimum = spr.VerticalAngleMinimum;
                vertical_angle_maximum = spr.VerticalAngleMaximum;
            }
            catch (Exception e)
            {

                HandleExceptions(e);
            }
        }

        /// <summary>
        ///     Wrapper for <see cref="TrimbleTotalStationDevice.BeginCancelMeasure" />.
        /// </summary>
        [CallableMethod(31)]
        public void BeginCancelMeasure()
        {
            // The interface is fetched outside the try. Completion is reported by
            // HandleCancelMeasure.
            var msr = _sensor.GetInterface<ISsiMeasurement>();
            try
            {
                msr.BeginCancelMeasure(HandleCancelMeasure);
            }
            catch (Exception e)
            {

                HandleExceptions(e);
            }
        }


        /// <summary>
        ///     Wrapper for <see cref="ITrackLight.State" />.
        /// </summary>
        /// <param name="light_state">Track light state "On" or "Off"</param>
        [CallableMethod(32)]
        public void GetTrackLightState(out string light_state)
        {
            light_state = null;
            try
            {
                var tl = _sensor.GetInterface<ISsiTrackLight>();
                if (null == tl) throw new Exception("No track light interface available!");
                // Returns the enum name as text, such as "On" or "Off", the same names
                // SetTrackLightConfiguration accepts.
                var state = tl.GetTrackLightState();
                light_state = state.ToString();
            }
            catch (Exception e)
            {
                HandleExceptions(e);
            }
        }


        /// <summary>
        ///     Wrapper for <see cref="TrimbleTotalStationDevice.BeginSearch" />
        /// </summary>
        /// <param name="horz">Horizontal angle</param>
        [CallableMethod(33)]
        public void BeginSearch(double horz, double vert)
        {
            try
            {
                var search = _sensor.GetInterface<ISsiSearch>();
                var sp = search.CreateParameter(SearchParameterType.RelativeAngles);
                var spra = sp as ISearchParameterRelativeAngles;
                spra.HorizontalAngle = horz;
                spra.VerticalAngle = vert;
                // Completion arrives in HandleBeginSearch, which sends a plain StreamMessage
                // carrying the current tracking and target fields.
                search.BeginSearch(sp, HandleBeginSearch);
            }
            catch (Exception e)
            {

                HandleExceptions(e);
            }
        }

        private void HandleBeginSearch(IAsyncResult result)
        {
            try
            {
                var search = _sensor.GetInterface<ISsiSearch>();
                // EndSearch rethrows a search failure, so a failed search becomes an Ok=false
                // error message through HandleStreamingExceptions instead of a success message.
                search.EndSearch(result);
                var msg = new StreamMessage();
                PopulateStandardStreamingFields(msg);
                if (StreamMessageReady != null) StreamMessageReady(msg);
            }
            catch (Exception e)
            {
                HandleStreamingExceptions(e);
            }
        }

        /// <summary>
        ///     Wrapper for <see cref="TotalStationDriver.BeginChangeFace" />.
        /// </summary>
        [CallableMethod(34)]
        public void BeginChangeFace()
        {
            try
            {
                var face = _sensor.GetInterface<ISsiFace>();
                // Completion arrives in HandleChangeFace.
                face.BeginChangeFace(HandleChangeFace);
            }
            catch (Exception e)
            {

                HandleExceptions(e);
            }
        }

        private void HandleChangeFace(IAsyncResult result)
        {
            try
            {
                var face = _sensor.GetInterface<ISsiFace>();
                // A failed face change is rethrown by EndChangeFace and reported as an error
                // message instead of a ChangeFaceMessage.
                face.EndChangeFace(result);
                var msg = new ChangeFaceMessage();
                PopulateStandardStreamingFields(msg);
                if (StreamMessageReady != null) StreamMessageReady(msg);
            }
            catch (Exception e)
            {
                HandleStreamingExceptions(e);
            }
        }


        /// <summary>
        ///     Wrapper for <see cref="TrimbleTotalStationDevice.BeginCancelSearch" />.
        /// </summary>
        [CallableMethod(35)]
        public void BeginCancelSearch()
        {
            var search = _sensor.GetInterface<ISsiSearch>();
            try
            {
                // Completion arrives in HandleCancelSearch, which sends a plain StreamMessage like
                // HandleBeginSearch.
                search.BeginCancelSearch(HandleCancelSearch);
            }
            catch (Exception e)
            {

                HandleExceptions(e);
            }
        }

        private void HandleCancelSearch(IAsyncResult result)
        {
            try
            {
                var search = _sensor.GetInterface<ISsiSearch>();
                // A failure to cancel is rethrown here and reported as an Ok=false message.
                search.EndCancelSearch(result);
                var msg = new StreamMessage();
                PopulateStandardStreamingFields(msg);
                if (StreamMessageReady != null) StreamMessageReady(msg);
            }
            catch (Exception e)
            {
                HandleStreamingExceptions(e);
            }
        }

        /// <summary>
        ///     Wrapper for <see cref="ISensorProperties" />.
        /// </summary>
        /// <param name="model">Model of instrument</param>
        /// <param name="name">Name of instrument</param>
        /// <param name="serial_number">Serial of instrument</param>
        /// <param name="firmware">Firmware version</param>
        [CallableMethod(36)]
        public void GetSensorModelName(out string model, out string name, out string serial_number, out string firmware)
        {
            model = null;
            name = null;
            serial_number = null;
            firmware = null;
            try
            {
                var ssiSensorProperties = _sensor.GetInterface<ISsiSensorProperties>();
                // Each property is read separately and skipped when null, so an instrument lacking
                // one leaves only that output null.
                var proModel = ssiSensorProperties.GetProperty<ISensorModelProperty>(SensorPropertyType.Model);
                if (proModel != null) model = proModel.Value.ToString();

                var proName = ssiSensorProperties.GetProperty<ISensorNameProperty>(SensorPropertyType.Name);
                if (proName != null) name = proName.Value.ToString();

                var proSn = ssiSensorProperties.GetProperty<ISensorSerialNumberProperty>(SensorPropertyType.SerialNumber);
                if (proSn != null) serial_number = proSn.Value.ToString();

                var proFirmware = ssiSensorProperties.GetProperty<ISensorFirmwareProperty>(SensorPropertyType.Firmware);
                if (proFirmware != null) firmware = proFirmware.Value.ToString();
            }
            catch (Exception e)
            {

                HandleExceptions(e);
            }
        }



        /// <summary>
        ///     Wrapper for <see cref="ISsiPressure.GetPressure" />.
        /// </summary>
        /// <param name="supported">Is the call supported</param>
        /// <param name="pressure">Pressure in mbar</param>
        [CallableMethod(37)]
        public void GetPressure(out bool supported, out double pressure)
        {
            // When the sensor has no pressure interface, supported is false and pressure stays
            // -0.99E+30. That case does not throw.
            pressure = -0.99E+30;
            supported = true;
            var barometer = _sensor.GetInterface<ISsiPressure>();

            if (null == barometer)
            {
                supported = false;
            }
            else
            {
                try
                {
                    pressure = barometer.GetPressure();
                }
                catch (Exception e)
                {

                    HandleExceptions(e);
                }
            }
        }


        #region Direct Reflex
        /// <summary>
        /// Gets the Minimum and Maximum DR Search Ranges (Mm)
        /// </summary>
        /// <param name="minimum_range"></param>
        /// <param name="maximum_range"></param>
        [CallableMethod(38)]
        public void GetDRRanges(out double minimum_range, out double maximum_range)
        {
            minimum_range = -0.99E+30;
            maximum_range = -0.99E+30;
            var targets = _sensor.GetInterface<ISsiTargets>();

            if (null == targets)
            {
                throw new Exception("No target interface available!");
            }
            // A Minu target is created only to read its search-range limits and is not set on the
            // sensor, so the current target is unchanged. The checks above the try throw plain
            // exceptions that are not mapped.
            var target = targets.CreateTarget(TargetType.MinuTarget);
            var advTarget = (IDirectReflexAdvancedTarget)target;
            if (null == target)
            {
                throw new Exception("No direct reflex advanced target available!");
            }

            try
            {
                minimum_range = advTarget.DRSearchRangeMinLimit;
                maximum_range = advTarget.DRSearchRangeMaxLimit;

            }
            catch (Exception e)
            {

                HandleExceptions(e);
            }
        }
        /// <summary>
        /// Sets the Minimum and Maximum DR Search Ranges (Mm)
        /// </summary>
        /// <param name="minimum_range"></param>
        /// <param name="maximum_range"></param>
        /// <param name="use_weak_signal"></param>
        [CallableMethod(39)]
        public void SetDRRanges(double minimum_range, double maximum_range, Int32 use_weak_signal)
        {
            try
            {
                var targets = _sensor.GetInterface<ISsiTargets>();

                if (null == targets)
                {
                    throw new Exception("No target interface available!");
                }
                // Replaces the current target with a new Minu target carrying these ranges;
                // settings of the previous target are not copied over. A nonzero use_weak_signal
                // means true. _is_setting_target is not raised, so a resulting TargetChanged is
                // forwarded.
                var target = targets.CreateTarget(TargetType.MinuTarget);
                if (null == target)
                {
                    throw new Exception("No direct reflex advanced target available!");
                }
                var advTarget = (IDirectReflexAdvancedTarget)target;
                advTarget.DRSearchRangeMin = minimum_range;
                advTarget.DRSearchRangeMax = maximum_range;
                advTarget.UseWeakSignal = use_weak_signal != 0;
                targets.SetTarget(target);
            }
            catch (Exception e)
            {

                HandleExceptions(e);
            }
        }
        #endregion

        #region Target Aiming Parameters
        /// <summary>
        /// Get the lost target follow time limits (s)
        /// </summary>
        /// <param name="minimum_time"></param>
        /// <param name="maximum_time"></param>
        [CallableMethod(40)]
        public void GetLostTargetFollowTimes(out double minimum_time, out double maximum_time)
        {
            minimum_time = -0.99E+30;
            maximum_time = -0.99E+30;
            try
            {
                var aiming = _sensor.GetInterface<ISsiTargetAimingBeta>();

                if (null == aiming)
                {
                    throw new Exception("No target aiming interface available!");
                }

                // The parameter is created only to read its permitted range; nothing is written
                // back.
                var parms = aiming.CreateParameter(TargetAimingParameterType.LostTargetFollowTime);                
                var service_parms = (ITargetAimingParameterLostTargetFollowTime)parms;
                minimum_time = service_parms.LostTargetFollowTimeMinimum;
                maximum_time = service_parms.LostTargetFollowTimeMaximum;
               
            }
            catch (Exception e)
            {

                HandleExceptions(e);
            }

        }
        /// <summary>
        /// Set the lost target follow time (s)
        /// </summary>
        /// <param name="follow_time"></param>
        [CallableMethod(41)]
        public void SetLostTargetFollowTime(double follow_time)
        {

            try
            {
                var aiming = _sensor.GetInterface<ISsiTargetAimingBeta>();

                if (null == aiming)
                {
                    throw new Exception("No target aiming interface available!");
                }

                // The time is set on a fresh parameter and applied with SetTargetAimingParameter.
                // It is not checked here against the limits GetLostTargetFollowTimes reports.
                var parms = aiming.CreateParameter(TargetAimingParameterType.LostTargetFollowTime);
                var service_parms = (ITargetAimingParameterLostTargetFollowTime)parms;
                service_parms.LostTargetFollowTime = follow_time;
                aiming.SetTargetAimingParameter(parms);
               
            }
            catch (Exception e)
            {

                HandleExceptions(e);
            }

        }
        #endregion

        // *** HANDLERS ***********************************************************************
        private void HandleCancelMeasure(IAsyncResult result)
        {
            // The cancel result is sent as a MeasureMessage with zero angles and distance. Ok is
            // set to false after PopulateStandardStreamingFields, so subscribers can tell it from
            // a real measurement.
            const double sd = 0.0;
            const double hz = 0.0;
            const double vert = 0.0;
            try
            {
                var msr = _sensor.GetInterface<ISsiMeasurement>();
                msr.EndCancelMeasure(result);
                var msg = new MeasureMessage { ha = hz, va = vert, sd = sd };
                PopulateStandardStreamingFields(msg);
                msg.Ok = false;
                if (StreamMessageReady != null) StreamMessageReady(msg);
            }
            catch (Exception e)
            {
                HandleStreamingExceptions(e);
            }
        }

        private void HandleMeasure(IAsyncResult result)
        {
            var msr = _sensor.GetInterface<ISsiMeasurement>();
            Nullable<double> sd = null;
            double hz = 0.0;
            double vert = 0.0;
            try
            {
                // EndMeasure rethrows a failed measurement, such as an
                // InvalidMeasurementException. HandleStreamingExceptions turns it into an Ok=false
                // message with text like "StdDevNotReached:: ...".
                var observation_container = msr.EndMeasure(result);

                var angle_observation = observation_container.GetObservation<IAngleObservation>();

                hz = angle_observation.Angles.HorizontalAngle;
                vert = angle_observation.Angles.VerticalAngle;

                //get the distance if one has been measured
                //if no measurement has been made then sd not set
                if (observation_container.HasObservation<IDistanceObservation>())
                {
                    var dist_observation = observation_container.GetObservation<IDistanceObservation>();
                    sd = dist_observation.SlopeDistance;
                }

                // sd stays null in the message when no distance observation was returned.
                var msg = new MeasureMessage { ha = hz, va = vert, sd = sd };
                PopulateStandardStreamingFields(msg);
                if (StreamMessageReady != null) StreamMessageReady(msg);
            }
            catch (Exception e)
            {
                HandleStreamingExceptions(e);
            }
        }

        /// <summary>
        ///     Handle Exceptions that take place on the streams.
        /// </summary>
        /// <param name="e"></param>
        private void HandleStreamingExceptions(Exception e)
        {
            // HandleExceptions always throws, so the catch always runs and the mapped text becomes
            // ErrorMessage on a plain StreamMessage with Ok=false. When no subscriber is attached,
            // the error is dropped.
            try
            {
                HandleExceptions(e);
            }
            catch (Exception ee)
            {
                var msg = new StreamMessage();
                msg.Ok = false;
                msg.ErrorMessage = ee.Message;
                if (StreamMessageReady != null) StreamMessageReady(msg);
            }
        }
    }
}
