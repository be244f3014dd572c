/*
 * Teaches protobuf-net's default type model which concrete classes stand behind the base types
 * DeviceRequest, Reply and StreamMessage. Each AddSubType call binds a subclass to a field number
 * under one base. When an object of that subclass is written as its base, its own fields travel
 * nested inside that field, and a reader uses the number to rebuild the right subclass. Register
 * adds the connect and stream types through DefaultRegistration, then pairs each device request
 * with its reply under the same number. Both ends of a connection need the same table before any
 * of these types is exchanged.
 */
using ProtoBuf.Meta;
using DalbeRia.Replies;
using DalbeRia.Requests;
using DalbeRia.StreamMessages;

namespace DalbeRia
{
    /// <summary>
    /// Holds no state of its own; every registration goes into the process-wide
    /// RuntimeTypeModel.Default, so it affects each protobuf-net call that uses the default model.
    /// </summary>
    public static class RequestRegistration
    {
        /// <summary>
        /// Full registration for the device command set: the defaults plus request and reply pairs
        /// numbered between 5501 and 5541. Numbers only need to be unique within one base type, so
        /// a request and its reply can share a number, and both can share 5000 with a stream
        /// message.
        /// </summary>
        public static void Register()
        {
            // Runs first so the connect request and reply and the stream message subtypes sit in
            // the model alongside the device commands, and callers of Register need no separate
            // call.
            DefaultRegistration();

            // The field number, not the position of the call, identifies a subtype on the wire, so
            // registering 5541 first does not change how it is encoded. Changing any number here
            // breaks compatibility with a peer that still uses the old one.
            RuntimeTypeModel.Default[typeof(DeviceRequest)].AddSubType(5541, typeof(SetLostTargetFollowTimeRequest));
            RuntimeTypeModel.Default[typeof(Reply)].AddSubType(5541, typeof(SetLostTargetFollowTimeReply));
            RuntimeTypeModel.Default[typeof(DeviceRequest)].AddSubType(5501, typeof(MeasureRequest));
            RuntimeTypeModel.Default[typeof(Reply)].AddSubType(5501, typeof(MeasureReply));
            // Example: a SetDRRequest written as a DeviceRequest carries field 5502 holding its
            // own members; the receiver sees 5502 and builds a SetDRRequest, and the answering
            // Reply carrying 5502 is rebuilt as a SetDRReply.
            RuntimeTypeModel.Default[typeof(DeviceRequest)].AddSubType(5502, typeof(SetDRRequest));
            RuntimeTypeModel.Default[typeof(Reply)].AddSubType(5502, typeof(SetDRReply));
            RuntimeTypeModel.Default[typeof(DeviceRequest)].AddSubType(5503, typeof(BeginIdleAnglesRequest));
            RuntimeTypeModel.Default[typeof(Reply)].AddSubType(5503, typeof(BeginIdleAnglesReply));
            RuntimeTypeModel.Default[typeof(DeviceRequest)].AddSubType(5504, typeof(EndIdleAnglesRequest));
            RuntimeTypeModel.Default[typeof(Reply)].AddSubType(5504, typeof(EndIdleAnglesReply));
            RuntimeTypeModel.Default[typeof(DeviceRequest)].AddSubType(5507, typeof(GetPowerSourceRequest));
            RuntimeTypeModel.Default[typeof(Reply)].AddSubType(5507, typeof(GetPowerSourceReply));
            RuntimeTypeModel.Default[typeof(DeviceRequest)].AddSubType(5508, typeof(SetTrackLightConfigurationRequest));
            RuntimeTypeModel.Default[typeof(Reply)].AddSubType(5508, typeof(SetTrackLightConfigurationReply));
            RuntimeTypeModel.Default[typeof(DeviceRequest)].AddSubType(5509, typeof(SetLaserPointerRequest));
            RuntimeTypeModel.Default[typeof(Reply)].AddSubType(5509, typeof(SetLaserPointerReply));
            RuntimeTypeModel.Default[typeof(DeviceRequest)].AddSubType(5510, typeof(SetTiltCompensatorRequest));
            RuntimeTypeModel.Default[typeof(Reply)].AddSubType(5510, typeof(SetTiltCompensatorReply));
            RuntimeTypeModel.Default[typeof(DeviceRequest)].AddSubType(5511, typeof(SetTargetTypeRequest));
            RuntimeTypeModel.Default[typeof(Reply)].AddSubType(5511, typeof(SetTargetTypeReply));
            RuntimeTypeModel.Default[typeof(DeviceRequest)].AddSubType(5512, typeof(SetSDevForSingleMeasurementRequest));
            RuntimeTypeModel.Default[typeof(Reply)].AddSubType(5512, typeof(SetSDevForSingleMeasurementReply));
            RuntimeTypeModel.Default[typeof(DeviceRequest)].AddSubType(5513, typeof(GetTargetTypeRequest));
            RuntimeTypeModel.Default[typeof(Reply)].AddSubType(5513, typeof(GetTargetTypeReply));
            RuntimeTypeModel.Default[typeof(DeviceRequest)].AddSubType(5514, typeof(GetTargetTypesRequest));
            RuntimeTypeModel.Default[typeof(Reply)].AddSubType(5514, typeof(GetTargetTypesReply));
            RuntimeTypeModel.Default[typeof(DeviceRequest)].AddSubType(5515, typeof(StartTrackingRequest));
            RuntimeTypeModel.Default[typeof(Reply)].AddSubType(5515, typeof(StartTrackingReply));
            RuntimeTypeModel.Default[typeof(DeviceRequest)].AddSubType(5516, typeof(StopTrackingRequest));
            RuntimeTypeModel.Default[typeof(Reply)].AddSubType(5516, typeof(StopTrackingReply));
            RuntimeTypeModel.Default[typeof(DeviceRequest)].AddSubType(5517, typeof(BeginMeasureRequest));
            RuntimeTypeModel.Default[typeof(Reply)].AddSubType(5517, typeof(BeginMeasureReply));
            RuntimeTypeModel.Default[typeof(DeviceRequest)].AddSubType(5518, typeof(ChangeFaceRequest));
            RuntimeTypeModel.Default[typeof(Reply)].AddSubType(5518, typeof(ChangeFaceReply));
            RuntimeTypeModel.Default[typeof(DeviceRequest)].AddSubType(5519, typeof(GetFaceRequest));
            RuntimeTypeModel.Default[typeof(Reply)].AddSubType(5519, typeof(GetFaceReply));
            RuntimeTypeModel.Default[typeof(DeviceRequest)].AddSubType(5520, typeof(GetSupportedJoystickTurnTypesRequest));
            RuntimeTypeModel.Default[typeof(Reply)].AddSubType(5520, typeof(GetSupportedJoystickTurnTypesReply));
            RuntimeTypeModel.Default[typeof(DeviceRequest)].AddSubType(5521, typeof(JoystickTurnRequest));
            RuntimeTypeModel.Default[typeof(Reply)].AddSubType(5521, typeof(JoystickTurnReply));
            RuntimeTypeModel.Default[typeof(DeviceRequest)].AddSubType(5522, typeof(JoystickStopRequest));
            RuntimeTypeModel.Default[typeof(Reply)].AddSubType(5522, typeof(JoystickStopReply));
            RuntimeTypeModel.Default[typeof(DeviceRequest)].AddSubType(5523, typeof(SetRadioChannelRequest));
            RuntimeTypeModel.Default[typeof(Reply)].AddSubType(5523, typeof(SetRadioChannelReply));
            RuntimeTypeModel.Default[typeof(DeviceRequest)].AddSubType(5524, typeof(SetNetworkIdRequest));
            RuntimeTypeModel.Default[typeof(Reply)].AddSubType(5524, typeof(SetNetworkIdReply));
            RuntimeTypeModel.Default[typeof(DeviceRequest)].AddSubType(5525, typeof(TurnToAngleRequest));
            RuntimeTypeModel.Default[typeof(Reply)].AddSubType(5525, typeof(TurnToAngleReply));
            RuntimeTypeModel.Default[typeof(DeviceRequest)].AddSubType(5526, typeof(GetTiltObservationsRequest));
            RuntimeTypeModel.Default[typeof(Reply)].AddSubType(5526, typeof(GetTiltObservationsReply));
            RuntimeTypeModel.Default[typeof(DeviceRequest)].AddSubType(5527, typeof(GetTrackLightTypeListRequest));
            RuntimeTypeModel.Default[typeof(Reply)].AddSubType(5527, typeof(GetTrackLightTypeListReply));
            RuntimeTypeModel.Default[typeof(DeviceRequest)].AddSubType(5528, typeof(SearchRequest));
            RuntimeTypeModel.Default[typeof(Reply)].AddSubType(5528, typeof(SearchReply));
            RuntimeTypeModel.Default[typeof(DeviceRequest)].AddSubType(5529, typeof(GetSearchTypeListRequest));
            RuntimeTypeModel.Default[typeof(Reply)].AddSubType(5529, typeof(GetSearchTypeListReply));
            RuntimeTypeModel.Default[typeof(DeviceRequest)].AddSubType(5530, typeof(GetRelativeSearchRangeListRequest));
            RuntimeTypeModel.Default[typeof(Reply)].AddSubType(5530, typeof(GetRelativeSearchRangeListReply));
            RuntimeTypeModel.Default[typeof(DeviceRequest)].AddSubType(5531, typeof(BeginCancelMeasureRequest));
            RuntimeTypeModel.Default[typeof(Reply)].AddSubType(5531, typeof(BeginCancelMeasureReply));
            RuntimeTypeModel.Default[typeof(DeviceRequest)].AddSubType(5532, typeof(GetTrackLightStateRequest));
            RuntimeTypeModel.Default[typeof(Reply)].AddSubType(5532, typeof(GetTrackLightStateReply));
            RuntimeTypeModel.Default[typeof(DeviceRequest)].AddSubType(5533, typeof(BeginSearchRequest));
            RuntimeTypeModel.Default[typeof(Reply)].AddSubType(5533, typeof(BeginSearchReply));
            RuntimeTypeModel.Default[typeof(DeviceRequest)].AddSubType(5534, typeof(BeginChangeFaceRequest));
            RuntimeTypeModel.Default[typeof(Reply)].AddSubType(5534, typeof(BeginChangeFaceReply));
            RuntimeTypeModel.Default[typeof(DeviceRequest)].AddSubType(5535, typeof(BeginCancelSearchRequest));
            RuntimeTypeModel.Default[typeof(Reply)].AddSubType(5535, typeof(BeginCancelSearchReply));
            RuntimeTypeModel.Default[typeof(DeviceRequest)].AddSubType(5536, typeof(GetSensorModelNameRequest));
            RuntimeTypeModel.Default[typeof(Reply)].AddSubType(5536, typeof(GetSensorModelNameReply));
            RuntimeTypeModel.Default[typeof(DeviceRequest)].AddSubType(5537, typeof(GetPressureRequest));
            RuntimeTypeModel.Default[typeof(Reply)].AddSubType(5537, typeof(GetPressureReply));
            RuntimeTypeModel.Default[typeof(DeviceRequest)].AddSubType(5538, typeof(GetDRRangesRequest));
            RuntimeTypeModel.Default[typeof(Reply)].AddSubType(5538, typeof(GetDRRangesReply));
            RuntimeTypeModel.Default[typeof(DeviceRequest)].AddSubType(5539, typeof(SetDRRangesRequest));
            RuntimeTypeModel.Default[typeof(Reply)].AddSubType(5539, typeof(SetDRRangesReply));
            RuntimeTypeModel.Default[typeof(DeviceRequest)].AddSubType(5540, typeof(GetLostTargetFollowTimesRequest));
            RuntimeTypeModel.Default[typeof(Reply)].AddSubType(5540, typeof(GetLostTargetFollowTimesReply));
        }

        /// <summary>
        /// Registers the types needed to connect and to receive streamed data: the connect request
        /// and reply plus five StreamMessage subclasses. It is public, so it can also run on its
        /// own without the device commands.
        /// </summary>
        public static void DefaultRegistration()
        {
            // Connect uses 5000 under both DeviceRequest and Reply, the same pairing rule the
            // device commands follow.
            RuntimeTypeModel.Default[typeof(DeviceRequest)].AddSubType(5000, typeof(ConnectToDeviceRequest));
            // Stream subtypes also start at 5000, which is allowed because StreamMessage is a
            // separate base; these numbers lie far above StreamMessage's own members 1 to 7, so
            // they cannot collide with them.
            RuntimeTypeModel.Default[typeof(StreamMessage)].AddSubType(5000, typeof(IdleAnglesMessage));
            RuntimeTypeModel.Default[typeof(StreamMessage)].AddSubType(5001, typeof(MeasureMessage));
            // MeasureMessage and TrackingMeasureMessage declare identical fields, so only their
            // numbers, 5001 and 5002, let a reader tell them apart.
            RuntimeTypeModel.Default[typeof(StreamMessage)].AddSubType(5002, typeof(TrackingMeasureMessage));
            RuntimeTypeModel.Default[typeof(StreamMessage)].AddSubType(5003, typeof(ChangeFaceMessage));
            RuntimeTypeModel.Default[typeof(StreamMessage)].AddSubType(5004, typeof(TargetChangedMessage));
            // Pairs with ConnectToDeviceRequest above through the shared number 5000.
            RuntimeTypeModel.Default[typeof(Reply)].AddSubType(5000, typeof(ConnectToDeviceReply));
        }
    }
}
