// Stand-in for Trimble's SDK (Trimble.Ssi.Interfaces), which no registry serves.
// Written from the calls of TrimbleDevice: the sensor's interfaces and the types they take and give.
using System;
using System.Collections.Generic;
using Trimble.Ssi.Connection;
using Trimble.Ssi.Interfaces.Baselevel;
using Trimble.Ssi.Interfaces.TotalStation.Observations;

namespace Trimble.Ssi.Interfaces
{
    public interface ISensor
    {
        void Connect(ConnectionSettings settings);
        IConnectionParameter CreateConnectionParameter(ConnectionParameterType type);
        T GetInterface<T>() where T : class;
    }
}

namespace Trimble.Ssi.Interfaces.Baselevel
{
    // Angles in radians; the vertical angle is a zenith angle.
    public class SphericalAngles
    {
        public SphericalAngles(double horizontal_angle, double vertical_angle)
        {
            HorizontalAngle = horizontal_angle;
            VerticalAngle = vertical_angle;
        }

        public double HorizontalAngle { get; }
        public double VerticalAngle { get; }
    }

    public interface ISsiPressure
    {
        double GetPressure();
    }
}

namespace Trimble.Ssi.Interfaces.ScanningSensor
{
    public class IdleAnglesChangedEventArgs : EventArgs
    {
        public IdleAnglesChangedEventArgs(SphericalAngles angles) { Angles = angles; }
        public SphericalAngles Angles { get; }
    }

    public interface ISsiIdleAngles
    {
        event EventHandler<IdleAnglesChangedEventArgs> IdleAnglesChanged;
        void StartStreamingIdleAngles();
        void StopStreamingIdleAngles();
    }
}

namespace Trimble.Ssi.Interfaces.Joystick
{
    public enum JoystickTurnType { PresetDirection }

    public enum DirectionPreset { Left, Right, Up, Down }

    public interface IJoystickTurn { }

    // Speeds in radians per second.
    public interface IJoystickTurnPresetDirection : IJoystickTurn
    {
        double MaximumSpeed { get; }
        DirectionPreset Preset { get; set; }
        double Speed { get; set; }
    }

    public interface ISsiJoystick
    {
        IList<JoystickTurnType> ListSupportedTurnTypes();
        IJoystickTurn CreateTurn(JoystickTurnType type);
        void StartJoystick(IJoystickTurn turn);
        void StopJoystick();
    }
}

namespace Trimble.Ssi.Interfaces.RadioConfiguration
{
    public enum RadioMode { Default }

    public interface IRadioConfiguration
    {
        int Channel { get; set; }
        int NetworkId { get; set; }
    }

    public interface ISsiRadioConfiguration
    {
        IRadioConfiguration CreateRadioConfiguration(RadioMode mode);
        void SetRadioConfiguration(IRadioConfiguration configuration);
    }
}

namespace Trimble.Ssi.Interfaces.Servo
{
    public enum TurnToParameterType { Angle }

    public interface ITurnToParameter { }

    public interface ITurnToParameterAngle : ITurnToParameter
    {
        SphericalAngles Angles { get; set; }
    }

    public interface ISsiServo
    {
        ITurnToParameter CreateTurnToParameter(TurnToParameterType type);
        void TurnTo(ITurnToParameter parameter);
    }
}

namespace Trimble.Ssi.Interfaces.Tilt
{
    public class TiltObservation
    {
        public TiltObservation(double sighting, double trunnion)
        {
            Sighting = sighting;
            Trunnion = trunnion;
        }

        public double Sighting { get; }
        public double Trunnion { get; }
    }

    public interface ISsiTilt
    {
        TiltObservation GetTilt();
    }

    public interface ISsiTiltCompensator
    {
        void EnableCompensator();
        void DisableCompensator();
    }
}

namespace Trimble.Ssi.Interfaces.TotalStation
{
    public enum MeasurementType { EDM_Automatic_Precise, EDM_Automatic_Fast, Angles_Only }

    public enum MeasurementParameterType { DistancePrecision }

    public interface IMeasurementParameter { }

    public interface IMeasurementParameterDistancePrecision : IMeasurementParameter
    {
        double StandardDeviation { get; set; }
        double StandardDeviationMinLimit { get; }
        double StandardDeviationMaxLimit { get; }
    }

    public class MeasurementSettings
    {
        /// <summary>
        /// This stub drops the parameters array and keeps only the measurement type, so a distance
        /// precision passed here never reaches a measurement. The SDK's settings carry their
        /// parameters on to the sensor.
        /// </summary>
        public MeasurementSettings(MeasurementType type, IMeasurementParameter[] parameters)
        {
            MeasurementType = type;
        }

        public MeasurementType MeasurementType { get; }
    }

    public interface ISsiMeasurement
    {
        IList<MeasurementParameterType> ListSupportedMeasurementParameterTypes(MeasurementType type);
        IMeasurementParameter CreateMeasurementParameter(MeasurementParameterType type);
        ObservationContainer Measure(MeasurementSettings settings);
        IAsyncResult BeginMeasure(MeasurementSettings settings, AsyncCallback callback);
        ObservationContainer EndMeasure(IAsyncResult result);
        IAsyncResult BeginCancelMeasure(AsyncCallback callback);
        void EndCancelMeasure(IAsyncResult result);
    }

    public enum TrackingMode { Standard, Fast, LongRange }

    public enum TrackingState { NotTracking, Tracking }

    public class TrackingStateChangedEventArgs : EventArgs
    {
        public TrackingStateChangedEventArgs(TrackingState state) { TrackingState = state; }
        public TrackingState TrackingState { get; }
    }

    public class TrackingObservationsEventArgs : EventArgs
    {
        private readonly ObservationContainer _measurement;
        public TrackingObservationsEventArgs(ObservationContainer measurement) { _measurement = measurement; }
        public ObservationContainer GetMeasurement() { return _measurement; }
    }

    public interface ISsiTracking
    {
        event EventHandler<TrackingStateChangedEventArgs> TrackingStateChanged;
        event EventHandler<TrackingObservationsEventArgs> NewTrackingObservations;
        TrackingState TrackingState { get; }
        void StartTracking(TrackingMode mode);
        void StopTracking();
    }

    public enum Face { Face1, Face2 }

    public interface ISsiFace
    {
        Face GetFace();
        void ChangeFace();
        IAsyncResult BeginChangeFace(AsyncCallback callback);
        void EndChangeFace(IAsyncResult result);
    }

    public enum TrackLightState { Off, On }

    public interface ISsiTrackLight
    {
        IList<TrackLightState> ListSupportedTrackLightStates();
        TrackLightState GetTrackLightState();
        void SetTrackLightState(TrackLightState state);
    }
}

namespace Trimble.Ssi.Interfaces.TotalStation.Observations
{
    public interface IAngleObservation
    {
        SphericalAngles Angles { get; }
    }

    public interface IDistanceObservation
    {
        double SlopeDistance { get; }
    }

    public class ObservationContainer
    {
        private readonly object[] _observations;

        public ObservationContainer(params object[] observations) { _observations = observations; }

        public bool HasObservation<T>()
        {
            return Array.Exists(_observations, o => o is T);
        }

        public T GetObservation<T>()
        {
            return (T)Array.Find(_observations, o => o is T);
        }
    }
}

namespace Trimble.Ssi.Interfaces.TotalStation.Search
{
    public enum SearchParameterType { RelativeAngles }

    public interface ISearchParameter { }

    // A search window around the pointing, in radians, within the given limits.
    public interface ISearchParameterRelativeAngles : ISearchParameter
    {
        double HorizontalAngle { get; set; }
        double VerticalAngle { get; set; }
        double HorizontalAngleMinimum { get; }
        double HorizontalAngleMaximum { get; }
        double VerticalAngleMinimum { get; }
        double VerticalAngleMaximum { get; }
    }

    public interface ISsiSearch
    {
        IList<SearchParameterType> ListSupportedParameterTypes();
        ISearchParameter CreateParameter(SearchParameterType type);
        void Search(ISearchParameter parameter);
        IAsyncResult BeginSearch(ISearchParameter parameter, AsyncCallback callback);
        void EndSearch(IAsyncResult result);
        IAsyncResult BeginCancelSearch(AsyncCallback callback);
        void EndCancelSearch(IAsyncResult result);
    }
}

namespace Trimble.Ssi.Interfaces.TotalStation.Targets
{
    public class NoTargetException : SensorException
    {
        public NoTargetException(string message) : base(message) { }
    }

    public class TargetLostException : SensorException
    {
        public TargetLostException(string message) : base(message) { }
    }

    public class NoTargetConfiguredException : SensorException
    {
        public NoTargetConfiguredException(string message) : base(message) { }
    }

    public class TargetNotSupportedException : SensorException
    {
        public TargetNotSupportedException(string message) : base(message) { }
    }

    public class WrongTargetIdException : SensorException
    {
        public WrongTargetIdException(string message) : base(message) { }
    }

    public enum TargetType
    {
        DirectReflectorTarget,
        MinuTarget,
        Prism360Target,
        Prism360Finder1800Target,
        GlassPlateTarget,
        MultiTrackTarget,
        TrimbleActiveTrack360Target,
        ActiveTrackTarget,
        PrismRoundTarget,
        MiniPrismTarget,
        MiniPrism360Target,
    }

    public enum WorkingMode { Standard, LongRange }

    public enum TargetState { Unlocked, Locked }

    public interface ITarget
    {
        TargetType TargetType { get; }
    }

    public interface IPrismAdvancedTarget : ITarget
    {
        TargetState State { get; }
        WorkingMode WorkingMode { get; set; }
    }

    public interface IPrismIdTarget : ITarget
    {
        int TargetId { get; set; }
    }

    public interface ITrimble360Target : ITarget { }

    public interface ITrimbleMultiTrackTarget : ITarget { }

    public interface ITrimbleActiveTrack360Target : ITarget { }

    public interface IDirectReflexTarget : ITarget
    {
        bool UseLaserPointer { get; set; }
    }

    // Search ranges in metres, within the given limits.
    public interface IDirectReflexAdvancedTarget : IDirectReflexTarget
    {
        double DRSearchRangeMin { get; set; }
        double DRSearchRangeMax { get; set; }
        double DRSearchRangeMinLimit { get; }
        double DRSearchRangeMaxLimit { get; }
        bool UseWeakSignal { get; set; }
    }

    public class TargetChangedEventArgs : EventArgs { }

    public interface ISsiTargets
    {
        event EventHandler<TargetChangedEventArgs> TargetChanged;
        IList<TargetType> ListSupportedTargetTypes();
        bool IsSupported(TargetType type);
        ITarget CreateTarget(TargetType type);
        ITarget GetTarget();
        void SetTarget(ITarget target);
    }
}

namespace Trimble.Ssi.Interfaces.TotalStation.TargetAiming
{
    public enum TargetAimingParameterType { LostTargetFollowTime }

    public interface ITargetAimingParameter { }

    // Times in seconds, within the given limits.
    public interface ITargetAimingParameterLostTargetFollowTime : ITargetAimingParameter
    {
        double LostTargetFollowTime { get; set; }
        double LostTargetFollowTimeMinimum { get; }
        double LostTargetFollowTimeMaximum { get; }
    }

    public interface ISsiTargetAimingBeta
    {
        ITargetAimingParameter CreateParameter(TargetAimingParameterType type);
        void SetTargetAimingParameter(ITargetAimingParameter parameter);
    }
}

namespace Trimble.Ssi.Interfaces.Power
{
    public enum BatteryState { Ok, Low, Empty }

    public enum ChargingState { NotCharging, Charging }

    public interface IPowerSource
    {
        string Name { get; }
    }

    public interface IExternalPower : IPowerSource { }

    public interface IInternalBattery : IPowerSource
    {
        BatteryState State { get; }
        int Level { get; }
        ChargingState ChargingState { get; }
    }

    public interface ISsiPower
    {
        IPowerSource CurrentPowerSource { get; }
    }
}

namespace Trimble.Ssi.Interfaces.SensorProperties
{
    public enum SensorPropertyType { Model, Name, SerialNumber, Firmware }

    public interface ISensorProperty
    {
        object Value { get; }
    }

    public interface ISensorModelProperty : ISensorProperty { }

    public interface ISensorNameProperty : ISensorProperty { }

    public interface ISensorSerialNumberProperty : ISensorProperty { }

    public interface ISensorFirmwareProperty : ISensorProperty { }

    public interface ISsiSensorProperties
    {
        T GetProperty<T>(SensorPropertyType type) where T : class, ISensorProperty;
    }
}
