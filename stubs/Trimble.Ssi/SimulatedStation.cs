// Stand-in for a Trimble instrument: a simulated total station and the driver that makes it.
// It keeps the pointing, face, target and settings that it is given, and gives them back.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Trimble.Ssi.Connection;
using Trimble.Ssi.DriverManagement;
using Trimble.Ssi.Interfaces;
using Trimble.Ssi.Interfaces.Baselevel;
using Trimble.Ssi.Interfaces.Joystick;
using Trimble.Ssi.Interfaces.Power;
using Trimble.Ssi.Interfaces.RadioConfiguration;
using Trimble.Ssi.Interfaces.ScanningSensor;
using Trimble.Ssi.Interfaces.SensorProperties;
using Trimble.Ssi.Interfaces.Servo;
using Trimble.Ssi.Interfaces.Tilt;
using Trimble.Ssi.Interfaces.TotalStation;
using Trimble.Ssi.Interfaces.TotalStation.Observations;
using Trimble.Ssi.Interfaces.TotalStation.Search;
using Trimble.Ssi.Interfaces.TotalStation.TargetAiming;
using Trimble.Ssi.Interfaces.TotalStation.Targets;

namespace Trimble.Ssi
{
    public class SimulatedStationDriver : IDriver
    {
        public ISensor CreateSensor()
        {
            return new SimulatedStation();
        }
    }

    public class SimulatedStation : ISensor, ISsiMeasurement, ISsiTargets, ISsiIdleAngles, ISsiTracking, ISsiFace, ISsiJoystick,
        ISsiRadioConfiguration, ISsiServo, ISsiTilt, ISsiTiltCompensator, ISsiTrackLight, ISsiSearch, ISsiSensorProperties,
        ISsiPower, ISsiPressure, ISsiTargetAimingBeta
    {
        private const double TargetDistance = 25.0; // metres from the station to its target
        private const int OperationTime = 300; // milliseconds a measure or a search takes
        private const int StreamPeriod = 200; // milliseconds between streamed readings

        private static readonly TargetType[] SupportedTargets = Enum.GetValues<TargetType>().Where(t => t != TargetType.Prism360Finder1800Target).ToArray();

        private readonly object _lock = new object();
        private bool _connected;
        private double _horizontal = 0.0;
        private double _vertical = Math.PI / 2;
        private IJoystickTurnPresetDirection _turn;
        private Stopwatch _turn_clock;
        private ITarget _target = new PrismTarget(TargetType.Prism360Target);
        private TrackingState _tracking_state = TrackingState.NotTracking;
        private TrackLightState _track_light = TrackLightState.Off;
        private bool _compensator = true;
        private readonly RadioSettings _radio = new RadioSettings();
        private double _lost_target_follow_time = 5.0;
        private Timer _idle_timer;
        private Timer _tracking_timer;
        private CancellationTokenSource _measure_cancel = new CancellationTokenSource();
        private CancellationTokenSource _search_cancel = new CancellationTokenSource();

        public event EventHandler<TargetChangedEventArgs> TargetChanged;
        public event EventHandler<IdleAnglesChangedEventArgs> IdleAnglesChanged;
        public event EventHandler<TrackingStateChangedEventArgs> TrackingStateChanged;
        public event EventHandler<TrackingObservationsEventArgs> NewTrackingObservations;

        // *** Connection ***
        public void Connect(ConnectionSettings settings)
        {
            IRadioConfiguration radio = settings.GetParameter<IRadioConfiguration>();
            if (radio != null)
            {
                _radio.Channel = radio.Channel;
                _radio.NetworkId = radio.NetworkId;
            }
            _connected = true;
        }

        public IConnectionParameter CreateConnectionParameter(ConnectionParameterType type)
        {
            if (type == ConnectionParameterType.Bluetooth) return new BluetoothSettings();
            if (type == ConnectionParameterType.BluetoothRadio) return new BluetoothRadioSettings();
            return new RadioSettings();
        }

        public T GetInterface<T>() where T : class
        {
            if (!_connected) throw new NotConnectedException("The station is not connected");
            return this as T;
        }

        // *** Pointing ***
        private SphericalAngles Pointing()
        {
            lock (_lock)
            {
                double h = _horizontal, v = _vertical;
                if (_turn != null)
                {
                    double step = _turn.Speed * _turn_clock.Elapsed.TotalSeconds;
                    if (_turn.Preset == DirectionPreset.Left) h -= step;
                    else if (_turn.Preset == DirectionPreset.Right) h += step;
                    else if (_turn.Preset == DirectionPreset.Up) v -= step;
                    else v += step;
                }
                return new SphericalAngles(((h % (2 * Math.PI)) + 2 * Math.PI) % (2 * Math.PI), v);
            }
        }

        private void PointAt(SphericalAngles angles)
        {
            lock (_lock)
            {
                _horizontal = angles.HorizontalAngle;
                _vertical = angles.VerticalAngle;
                _turn = null;
            }
        }

        public ITurnToParameter CreateTurnToParameter(TurnToParameterType type)
        {
            return new TurnToAngle();
        }

        public void TurnTo(ITurnToParameter parameter)
        {
            PointAt(((ITurnToParameterAngle)parameter).Angles);
        }

        public IList<JoystickTurnType> ListSupportedTurnTypes()
        {
            return Enum.GetValues<JoystickTurnType>();
        }

        public IJoystickTurn CreateTurn(JoystickTurnType type)
        {
            return new PresetTurn();
        }

        // The pointing moves at the turn's speed in its direction until the joystick stops.
        public void StartJoystick(IJoystickTurn turn)
        {
            lock (_lock)
            {
                PointAt(Pointing());
                _turn = (IJoystickTurnPresetDirection)turn;
                _turn_clock = Stopwatch.StartNew();
            }
        }

        public void StopJoystick()
        {
            PointAt(Pointing());
        }

        // Face 2 looks through the other side: its zenith angle is past half a turn.
        public Face GetFace()
        {
            return Pointing().VerticalAngle > Math.PI ? Face.Face2 : Face.Face1;
        }

        public void ChangeFace()
        {
            SphericalAngles angles = Pointing();
            PointAt(new SphericalAngles(angles.HorizontalAngle + Math.PI, 2 * Math.PI - angles.VerticalAngle));
        }

        public IAsyncResult BeginChangeFace(AsyncCallback callback)
        {
            return Begin(() => { ChangeFace(); return true; }, callback);
        }

        public void EndChangeFace(IAsyncResult result)
        {
            End<bool>(result);
        }

        // *** Measuring ***
        private ObservationContainer Observe(bool with_distance)
        {
            AngleObservation angles = new AngleObservation { Angles = Pointing() };
            if (!with_distance) return new ObservationContainer(angles);
            return new ObservationContainer(angles, new DistanceObservation { SlopeDistance = TargetDistance });
        }

        public IList<MeasurementParameterType> ListSupportedMeasurementParameterTypes(MeasurementType type)
        {
            return type == MeasurementType.Angles_Only ? new MeasurementParameterType[0] : Enum.GetValues<MeasurementParameterType>();
        }

        public IMeasurementParameter CreateMeasurementParameter(MeasurementParameterType type)
        {
            return new DistancePrecision();
        }

        public ObservationContainer Measure(MeasurementSettings settings)
        {
            // A measurement here never fails. It waits the fixed operation time and gives the
            // current pointing, plus the fixed 25 m slope distance unless it is angles only. A
            // real instrument can fail instead with target exceptions such as NoTargetException.
            Thread.Sleep(OperationTime);
            return Observe(settings.MeasurementType != MeasurementType.Angles_Only);
        }

        public IAsyncResult BeginMeasure(MeasurementSettings settings, AsyncCallback callback)
        {
            return Begin(() => Observe(settings.MeasurementType != MeasurementType.Angles_Only), callback, Renew(ref _measure_cancel));
        }

        public ObservationContainer EndMeasure(IAsyncResult result)
        {
            return End<ObservationContainer>(result);
        }

        public IAsyncResult BeginCancelMeasure(AsyncCallback callback)
        {
            return Begin(() => { _measure_cancel.Cancel(); return true; }, callback);
        }

        public void EndCancelMeasure(IAsyncResult result)
        {
            End<bool>(result);
        }

        // *** Searching ***
        public IList<SearchParameterType> ListSupportedParameterTypes()
        {
            return Enum.GetValues<SearchParameterType>();
        }

        public ISearchParameter CreateParameter(SearchParameterType type)
        {
            return new SearchWindow();
        }

        // The simulated target stands where the station points, so a search finds it there.
        public void Search(ISearchParameter parameter)
        {
            Thread.Sleep(OperationTime);
        }

        public IAsyncResult BeginSearch(ISearchParameter parameter, AsyncCallback callback)
        {
            return Begin(() => true, callback, Renew(ref _search_cancel));
        }

        public void EndSearch(IAsyncResult result)
        {
            End<bool>(result);
        }

        public IAsyncResult BeginCancelSearch(AsyncCallback callback)
        {
            return Begin(() => { _search_cancel.Cancel(); return true; }, callback);
        }

        public void EndCancelSearch(IAsyncResult result)
        {
            End<bool>(result);
        }

        // *** Targets ***
        public IList<TargetType> ListSupportedTargetTypes()
        {
            return SupportedTargets;
        }

        public bool IsSupported(TargetType type)
        {
            return SupportedTargets.Contains(type);
        }

        public ITarget CreateTarget(TargetType type)
        {
            if (!IsSupported(type)) throw new TargetNotSupportedException(type + " is not supported");
            if (type == TargetType.DirectReflectorTarget || type == TargetType.MinuTarget) return new DirectReflexTarget(type);
            if (type == TargetType.MultiTrackTarget || type == TargetType.TrimbleActiveTrack360Target || type == TargetType.ActiveTrackTarget) return new ActivePrismTarget(type);
            return new PrismTarget(type);
        }

        public ITarget GetTarget()
        {
            return _target;
        }

        public void SetTarget(ITarget target)
        {
            _target = target;
            TargetChanged?.Invoke(this, new TargetChangedEventArgs());
        }

        public ITargetAimingParameter CreateParameter(TargetAimingParameterType type)
        {
            return new FollowTime { LostTargetFollowTime = _lost_target_follow_time };
        }

        public void SetTargetAimingParameter(ITargetAimingParameter parameter)
        {
            _lost_target_follow_time = ((ITargetAimingParameterLostTargetFollowTime)parameter).LostTargetFollowTime;
        }

        // *** Streams ***
        public void StartStreamingIdleAngles()
        {
            StopStreamingIdleAngles();
            _idle_timer = new Timer(_ => IdleAnglesChanged?.Invoke(this, new IdleAnglesChangedEventArgs(Pointing())), null, 0, StreamPeriod);
        }

        public void StopStreamingIdleAngles()
        {
            _idle_timer?.Dispose();
            _idle_timer = null;
        }

        public TrackingState TrackingState
        {
            get { return _tracking_state; }
        }

        private IList<TrackingMode> ListSupportedTrackingModes()
        {
            return new[] { TrackingMode.Standard, TrackingMode.Fast };
        }

        public void StartTracking(TrackingMode mode)
        {
            if (!ListSupportedTrackingModes().Contains(mode)) throw new OperationNotSupportedException("Tracking mode " + mode + " is not supported");
            _tracking_timer?.Dispose();
            SetTrackingState(TrackingState.Tracking);
            _tracking_timer = new Timer(_ => NewTrackingObservations?.Invoke(this, new TrackingObservationsEventArgs(Observe(true))), null, StreamPeriod, StreamPeriod);
        }

        public void StopTracking()
        {
            _tracking_timer?.Dispose();
            _tracking_timer = null;
            SetTrackingState(TrackingState.NotTracking);
        }

        private void SetTrackingState(TrackingState state)
        {
            _tracking_state = state;
            TrackingStateChanged?.Invoke(this, new TrackingStateChangedEventArgs(state));
        }

        // *** Settings and fixed facts ***
        // A new configuration that holds the current settings; only SetRadioConfiguration applies it.
        public IRadioConfiguration CreateRadioConfiguration(RadioMode mode)
        {
            return new RadioSettings { Channel = _radio.Channel, NetworkId = _radio.NetworkId };
        }

        public void SetRadioConfiguration(IRadioConfiguration configuration)
        {
            _radio.Channel = configuration.Channel;
            _radio.NetworkId = configuration.NetworkId;
        }

        public TiltObservation GetTilt()
        {
            // These are fixed readings, and zeros while the compensator is disabled. A real
            // instrument reports the tilt it measures.
            return _compensator ? new TiltObservation(0.00012, -0.00005) : new TiltObservation(0.0, 0.0);
        }

        public void EnableCompensator()
        {
            _compensator = true;
        }

        public void DisableCompensator()
        {
            _compensator = false;
        }

        public IList<TrackLightState> ListSupportedTrackLightStates()
        {
            return Enum.GetValues<TrackLightState>();
        }

        public TrackLightState GetTrackLightState()
        {
            return _track_light;
        }

        public void SetTrackLightState(TrackLightState state)
        {
            _track_light = state;
        }

        public T GetProperty<T>(SensorPropertyType type) where T : class, ISensorProperty
        {
            // Each property is a fixed string picked by the enum's position, from Model to
            // Firmware. A real instrument reports its own model, name, serial number and firmware.
            string[] values = { "Simulated total station", "SimulatedStation", "SIM-0001", "1.0.0" };
            return (T)(ISensorProperty)new SensorProperty { Value = values[(int)type] };
        }

        public IPowerSource CurrentPowerSource
        {
            // This is always a new battery at level 80, state Ok and not charging. A real
            // instrument reports its actual power source.
            get { return new InternalBattery(); }
        }

        public double GetPressure()
        {
            // The pressure is always 1013.25 here. A real instrument gives its sensor's reading.
            return 1013.25;
        }

        // *** Helpers ***
        private static CancellationToken Renew(ref CancellationTokenSource source)
        {
            source = new CancellationTokenSource();
            return source.Token;
        }

        // Runs the operation on another thread, after the time it takes when it can be canceled, and then calls back.
        // End gives its result or throws what it threw.
        private static IAsyncResult Begin<T>(Func<T> operation, AsyncCallback callback, CancellationToken? cancel = null)
        {
            Task<T> task = Task.Delay(cancel == null ? 0 : OperationTime, cancel ?? CancellationToken.None).ContinueWith(delay =>
            {
                if (delay.IsCanceled) throw new OperationCanceledException("The operation was canceled");
                return operation();
            });
            task.ContinueWith(t => callback(t));
            return task;
        }

        private static T End<T>(IAsyncResult result)
        {
            return ((Task<T>)result).GetAwaiter().GetResult();
        }

        internal static double InRange(double value, double minimum, double maximum, string name)
        {
            if (value < minimum || value > maximum) throw new ArgumentOutOfRangeException(name, value, "Allowed from " + minimum + " to " + maximum);
            return value;
        }
    }

    internal class BluetoothSettings : IConnectionParameterBluetoothSettings
    {
        public int Port { get; set; }
    }

    internal class BluetoothRadioSettings : IConnectionParameterBluetoothRadioSettings
    {
        public int Channel { get; set; }
        public int NetworkId { get; set; }
        public IConnectionParameter BluetoothParameter { get; } = new BluetoothSettings();
    }

    internal class RadioSettings : IConnectionParameterRadioSettings
    {
        public int Channel { get; set; }
        public int NetworkId { get; set; }
        public int Port { get; set; }
    }

    internal class TurnToAngle : ITurnToParameterAngle
    {
        public SphericalAngles Angles { get; set; }
    }

    internal class PresetTurn : IJoystickTurnPresetDirection
    {
        public double MaximumSpeed { get { return 0.5; } }
        public DirectionPreset Preset { get; set; }
        public double Speed { get; set; }
    }

    internal class AngleObservation : IAngleObservation
    {
        public SphericalAngles Angles { get; set; }
    }

    internal class DistanceObservation : IDistanceObservation
    {
        public double SlopeDistance { get; set; }
    }

    internal class DistancePrecision : IMeasurementParameterDistancePrecision
    {
        private double _standard_deviation = 0.002;
        public double StandardDeviationMinLimit { get { return 0.001; } }
        public double StandardDeviationMaxLimit { get { return 0.1; } }

        public double StandardDeviation
        {
            get { return _standard_deviation; }
            set { _standard_deviation = SimulatedStation.InRange(value, StandardDeviationMinLimit, StandardDeviationMaxLimit, nameof(StandardDeviation)); }
        }
    }

    internal class SearchWindow : ISearchParameterRelativeAngles
    {
        private double _horizontal = Math.PI / 4;
        private double _vertical = Math.PI / 8;
        public double HorizontalAngleMinimum { get { return 0.01; } }
        public double HorizontalAngleMaximum { get { return 2 * Math.PI; } }
        public double VerticalAngleMinimum { get { return 0.01; } }
        public double VerticalAngleMaximum { get { return Math.PI / 2; } }

        public double HorizontalAngle
        {
            get { return _horizontal; }
            set { _horizontal = SimulatedStation.InRange(value, HorizontalAngleMinimum, HorizontalAngleMaximum, nameof(HorizontalAngle)); }
        }

        public double VerticalAngle
        {
            get { return _vertical; }
            set { _vertical = SimulatedStation.InRange(value, VerticalAngleMinimum, VerticalAngleMaximum, nameof(VerticalAngle)); }
        }
    }

    internal class FollowTime : ITargetAimingParameterLostTargetFollowTime
    {
        private double _time;
        public double LostTargetFollowTimeMinimum { get { return 0.0; } }
        public double LostTargetFollowTimeMaximum { get { return 60.0; } }

        public double LostTargetFollowTime
        {
            get { return _time; }
            set { _time = SimulatedStation.InRange(value, LostTargetFollowTimeMinimum, LostTargetFollowTimeMaximum, nameof(LostTargetFollowTime)); }
        }
    }

    internal class PrismTarget : IPrismAdvancedTarget, IPrismIdTarget
    {
        public PrismTarget(TargetType type) { TargetType = type; }
        public TargetType TargetType { get; }
        /// <summary>
        /// The target here always reads Unlocked, whatever is tracked. A real instrument reports
        /// whether it has locked onto the target.
        /// </summary>
        public TargetState State { get { return TargetState.Unlocked; } }
        public WorkingMode WorkingMode { get; set; }
        public int TargetId { get; set; }
    }

    internal class ActivePrismTarget : PrismTarget, ITrimble360Target, ITrimbleMultiTrackTarget, ITrimbleActiveTrack360Target
    {
        public ActivePrismTarget(TargetType type) : base(type) { }
    }

    internal class DirectReflexTarget : IDirectReflexAdvancedTarget
    {
        private double _minimum = 1.0;
        private double _maximum = 1000.0;
        public DirectReflexTarget(TargetType type) { TargetType = type; }
        public TargetType TargetType { get; }
        public bool UseLaserPointer { get; set; }
        public bool UseWeakSignal { get; set; }
        public double DRSearchRangeMinLimit { get { return 1.0; } }
        public double DRSearchRangeMaxLimit { get { return 2000.0; } }

        public double DRSearchRangeMin
        {
            get { return _minimum; }
            set { _minimum = SimulatedStation.InRange(value, DRSearchRangeMinLimit, DRSearchRangeMaxLimit, nameof(DRSearchRangeMin)); }
        }

        public double DRSearchRangeMax
        {
            get { return _maximum; }
            set { _maximum = SimulatedStation.InRange(value, DRSearchRangeMinLimit, DRSearchRangeMaxLimit, nameof(DRSearchRangeMax)); }
        }
    }

    internal class SensorProperty : ISensorModelProperty, ISensorNameProperty, ISensorSerialNumberProperty, ISensorFirmwareProperty
    {
        public object Value { get; set; }
    }

    internal class InternalBattery : IInternalBattery
    {
        public string Name { get { return "Internal battery"; } }
        public BatteryState State { get { return BatteryState.Ok; } }
        public int Level { get { return 80; } }
        public ChargingState ChargingState { get { return ChargingState.NotCharging; } }
    }
}
