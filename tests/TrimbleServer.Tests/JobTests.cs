/*
 * End-to-end tests that drive the server through one shared ServerFixture. Each request goes
 * through Send, which checks the reply's type, and each streamed result is awaited with Next or
 * gathered with Drain. xUnit builds the fixture once for the class but a new JobTests for every
 * test, so the station's pointing, face and target settings carry over from one test to the next.
 * For that reason, tests that read angles set them first with a TurnToAngleRequest. Only the first
 * test runs the server as a separate dotnet process.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DalbeRia.Replies;
using DalbeRia.Requests;
using DalbeRia.StreamMessages;
using Xunit;

namespace TrimbleServer.Tests
{
    public class JobTests : IClassFixture<ServerFixture>
    {
        private readonly ServerFixture _server;

        public JobTests(ServerFixture server)
        {
            _server = server;
            // Discards what arrives on the stream for 100 ms before each test, so a late message
            // from an earlier test's Begin request is not the one this test's Next or Drain
            // returns.
            _server.Drain(100);
        }

        /// <summary>
        /// Runs the built TrimbleServer.dll twice as a child process. With "no-port" as its first
        /// port argument it must exit within 20 seconds. With two free ports it must print two
        /// startup lines and still be running half a second later.
        /// </summary>
        [Fact]
        public async Task StartLogsTheDataAddressAndKeepsServing_APortThatIsNoNumberEndsIt()
        {
            string program = Path.Combine(AppContext.BaseDirectory, "TrimbleServer.dll");
            ProcessStartInfo start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true };
            start.ArgumentList.Add(program);
            start.ArgumentList.Add("no-port");
            start.ArgumentList.Add("1");
            using (Process ended = Process.Start(start))
            {
                Assert.True(ended.WaitForExit(20000));
            }

            int port = ServerFixture.FreePort();
            // ArgumentList[0] holds the program path, so the two ports replace the arguments at
            // positions one and two, and the first of them is the port the binding line must name.
            start.ArgumentList[1] = port.ToString();
            start.ArgumentList[2] = ServerFixture.FreePort().ToString();
            using (Process server = Process.Start(start))
            {
                try
                {
                    foreach (string expected in new[] { "Beginning server", "Binding to address tcp://*:" + port })
                    {
                        // Each line must come within 20 seconds, or WaitAsync throws a
                        // TimeoutException; a closed output gives a null line, which fails the
                        // comparison.
                        Assert.Equal(expected, await server.StandardOutput.ReadLineAsync().WaitAsync(TimeSpan.FromSeconds(20)));
                    }
                    // Half a second without exiting counts as still serving; the finally block
                    // kills the server whether or not the asserts hold, so no process outlives the
                    // test.
                    Assert.False(server.WaitForExit(500));
                }
                finally
                {
                    server.Kill();
                }
            }
        }

        /// <summary>
        /// Connects once for each ConnectionType value, in addition to the fixture's own device,
        /// and maps a refused connect to -1. Every connect must succeed and the ids must count four
        /// distinct values, so each connection gets a new device. A driver name that the driver
        /// assembly does not hold is then refused with a fixed message.
        /// </summary>
        [Fact]
        public void ConnectGivesANewDeviceForEachConnectionType_AnUnknownDriverIsRefused()
        {
            var ids = Enum.GetValues<ConnectionType>().Select(type => _server.Send<ConnectToDeviceReply>(ServerFixture.Connection(type))).Select(reply => reply.Ok ? reply.device_id : -1).ToList();
            Assert.DoesNotContain(-1, ids);
            Assert.Equal(4, ids.Distinct().Count());

            Reply unknown = _server.Send(ServerFixture.Connection(ConnectionType.USB, "NoSuchDriver"));
            Assert.False(unknown.Ok);
            Assert.Equal("Unable to create driver!", unknown.ErrorMessage);
        }

        /// <summary>
        /// A measure after a turn must report the pointing it was turned to. Assert.Equal with
        /// precision 9 compares ha and va rounded to nine decimal places, and the distance only has
        /// to be positive. An unknown measurement type still gives a MeasureReply, since
        /// Send&lt;T&gt; demands that exact type, but with Ok false.
        /// </summary>
        [Fact]
        public void MeasureGivesThePointingAndADistance_AnUnknownTypeFails()
        {
            _server.Send<TurnToAngleReply>(new TurnToAngleRequest { horz = 1.0, vert = 1.5 });
            _server.Send<SetSDevForSingleMeasurementReply>(new SetSDevForSingleMeasurementRequest { sd = 0.005 });
            MeasureReply measure = _server.Send<MeasureReply>(new MeasureRequest { measurement_type = "EDM_Automatic_Precise" });
            Assert.True(measure.Ok);
            Assert.Equal(1.0, measure.ha, 9);
            Assert.Equal(1.5, measure.va, 9);
            Assert.True(measure.sd > 0);

            Assert.False(_server.Send<MeasureReply>(new MeasureRequest { measurement_type = "NoSuchType" }).Ok);
        }

        /// <summary>
        /// BeginMeasure answers at once and delivers its result later as a MeasureMessage on the
        /// stream. A second BeginMeasure followed by a cancel must stream, within one second, both
        /// a failed MeasureMessage and a failed message of exactly the StreamMessage type. The
        /// GetType comparison is needed because a MeasureMessage is itself a StreamMessage.
        /// </summary>
        [Fact]
        public void BeginMeasureStreamsTheMeasure_ACancelStreamsOkFalse()
        {
            _server.Send<TurnToAngleReply>(new TurnToAngleRequest { horz = 2.0, vert = 1.0 });
            Assert.True(_server.Send<BeginMeasureReply>(new BeginMeasureRequest { measurement_type = "EDM_Automatic_Precise" }).Ok);
            MeasureMessage measured = _server.Next<MeasureMessage>();
            Assert.True(measured.Ok);
            Assert.Equal(2.0, measured.ha, 9);
            Assert.NotNull(measured.sd);

            _server.Send<BeginMeasureReply>(new BeginMeasureRequest { measurement_type = "EDM_Automatic_Precise" });
            _server.Send<BeginCancelMeasureReply>(new BeginCancelMeasureRequest());
            var cancelled = _server.Drain(1000);
            Assert.Contains(cancelled, message => message is MeasureMessage && !message.Ok);
            Assert.Contains(cancelled, message => message.GetType() == typeof(StreamMessage) && !message.Ok);
        }

        /// <summary>
        /// Each of these target types, set with prism channel 3, must be read back unchanged, and
        /// no SetTargetType call may stream a TargetChangedMessage within 300 ms. SetDR and
        /// SetLaserPointer must each be followed by one within Next's five seconds. The quotes
        /// around "MiniPrismTarget" make it match only as a whole name in the quoted list.
        /// </summary>
        [Fact]
        public void TargetsSetAreGivenBack_OnlyChangesOtherThanSetTargetTypeAreStreamed()
        {
            // MultiTrack, ActiveTrack, MiniPrism360 and MiniPrism carry an ID.
            foreach (int type in new[] { 5, 7, 10, 9 })
            {
                _server.Send<SetTargetTypeReply>(new SetTargetTypeRequest { target_type_int = type, prism_channel_id = 3, working_mode = 1 });
                GetTargetTypeReply target = _server.Send<GetTargetTypeReply>(new GetTargetTypeRequest());
                Assert.Equal(type, target.target_type_int);
                Assert.Equal(3, target.prism_channel_id);
            }
            Assert.Contains("\"MiniPrismTarget\"", _server.Send<GetTargetTypesReply>(new GetTargetTypesRequest()).target_type_list);
            Assert.DoesNotContain(_server.Drain(300), message => message is TargetChangedMessage);

            _server.Send<SetDRReply>(new SetDRRequest());
            _server.Next<TargetChangedMessage>();
            _server.Send<SetLaserPointerReply>(new SetLaserPointerRequest { turn_on = true });
            _server.Next<TargetChangedMessage>();
        }

        /// <summary>
        /// The reported limits themselves must be accepted, so both bounds are inclusive. A minimum
        /// one below the reported minimum must fail with an error naming DRSearchRangeMin.
        /// </summary>
        [Fact]
        public void DRRangesGiveTheLimits_ARangeOutsideThemFails()
        {
            GetDRRangesReply limits = _server.Send<GetDRRangesReply>(new GetDRRangesRequest());
            Assert.True(limits.Ok && limits.minimum_range < limits.maximum_range);
            Assert.True(_server.Send<SetDRRangesReply>(new SetDRRangesRequest { minimum_range = limits.minimum_range, maximum_range = limits.maximum_range }).Ok);

            SetDRRangesReply outside = _server.Send<SetDRRangesReply>(new SetDRRangesRequest { minimum_range = limits.minimum_range - 1, maximum_range = limits.maximum_range });
            Assert.False(outside.Ok);
            Assert.Equal("DRSearchRangeMin has an invalid value", outside.ErrorMessage);
        }

        /// <summary>
        /// The first IdleAnglesMessage must carry the angles just turned to. After EndIdleAngles,
        /// the first 300 ms are drained to clear messages already sent, and the following 600 ms
        /// must bring none.
        /// </summary>
        [Fact]
        public void IdleAnglesStreamThePointingUntilEnded()
        {
            _server.Send<TurnToAngleReply>(new TurnToAngleRequest { horz = 0.5, vert = 1.25 });
            Assert.True(_server.Send<BeginIdleAnglesReply>(new BeginIdleAnglesRequest()).Ok);
            IdleAnglesMessage idle = _server.Next<IdleAnglesMessage>();
            Assert.Equal(0.5, idle.ha, 9);
            Assert.Equal(1.25, idle.va, 9);

            _server.Send<EndIdleAnglesReply>(new EndIdleAnglesRequest());
            _server.Drain(300);
            Assert.DoesNotContain(_server.Drain(600), message => message is IdleAnglesMessage);
        }

        /// <summary>
        /// Mode 0 must stream a TrackingMeasureMessage whose state is "Tracking", and streaming
        /// must stop within the 300 ms drained after StopTracking. Mode 2 is refused with an error
        /// that begins with "OperationNotSupported".
        /// </summary>
        [Fact]
        public void TrackingStreamsMeasuresUntilStopped_AnUnsupportedModeFails()
        {
            Assert.True(_server.Send<StartTrackingReply>(new StartTrackingRequest { tracking_mode = 0 }).Ok);
            Assert.Equal("Tracking", _server.Next<TrackingMeasureMessage>().tracking_state);
            _server.Send<StopTrackingReply>(new StopTrackingRequest());
            _server.Drain(300);
            Assert.DoesNotContain(_server.Drain(600), message => message is TrackingMeasureMessage);

            StartTrackingReply unsupported = _server.Send<StartTrackingReply>(new StartTrackingRequest { tracking_mode = 2 });
            Assert.False(unsupported.Ok);
            Assert.StartsWith("OperationNotSupported", unsupported.ErrorMessage);
        }

        /// <summary>
        /// ChangeFace must leave the station on Face2. The BeginChangeFace that follows must stream
        /// a ChangeFaceMessage, after which the face reads Face1 again, so the second half relies
        /// on the first having left Face2.
        /// </summary>
        [Fact]
        public void ChangeFaceTurnsToFace2_BeginChangeFaceStreamsAndTurnsBack()
        {
            _server.Send<TurnToAngleReply>(new TurnToAngleRequest { horz = 1.0, vert = 1.5 });
            _server.Send<ChangeFaceReply>(new ChangeFaceRequest());
            Assert.Equal("Face2", _server.Send<GetFaceReply>(new GetFaceRequest()).face);

            _server.Send<BeginChangeFaceReply>(new BeginChangeFaceRequest());
            _server.Next<ChangeFaceMessage>();
            Assert.Equal("Face1", _server.Send<GetFaceReply>(new GetFaceRequest()).face);
        }

        /// <summary>
        /// Turning "Right" at speed 50 for about 300 ms must raise the horizontal angle above its
        /// start of 1.0. A second Angles_Only reading 200 ms after the stop must equal the first to
        /// nine decimals and keep the vertical angle at 1.5. This shows that the stop halts the
        /// motion and that this turn moves only the horizontal angle.
        /// </summary>
        [Fact]
        public void JoystickTurnMovesThePointingInItsDirectionUntilStopped()
        {
            Assert.Contains("\"PresetDirection\"", _server.Send<GetSupportedJoystickTurnTypesReply>(new GetSupportedJoystickTurnTypesRequest()).turntypes);
            _server.Send<TurnToAngleReply>(new TurnToAngleRequest { horz = 1.0, vert = 1.5 });
            _server.Send<JoystickTurnReply>(new JoystickTurnRequest { turn_type = "Right", speed = 50 });
            System.Threading.Thread.Sleep(300);
            _server.Send<JoystickStopReply>(new JoystickStopRequest());
            double stopped = _server.Send<MeasureReply>(new MeasureRequest { measurement_type = "Angles_Only" }).ha;
            Assert.True(stopped > 1.0);

            System.Threading.Thread.Sleep(200);
            MeasureReply after = _server.Send<MeasureReply>(new MeasureRequest { measurement_type = "Angles_Only" });
            Assert.Equal(stopped, after.ha, 9);
            Assert.Equal(1.5, after.va, 9);
        }

        /// <summary>
        /// Search answers in its reply. BeginSearch instead ends with a message of exactly the
        /// StreamMessage type: Ok on completion, and not Ok after BeginCancelSearch. A horizontal
        /// angle one above the reported relative maximum must then fail with an error naming
        /// HorizontalAngle.
        /// </summary>
        [Fact]
        public void SearchesEndOnTheStream_TheListsAndLimitsAreGiven_AWindowOutsideThemFails()
        {
            Assert.True(_server.Send<SearchReply>(new SearchRequest { horz = 0.5, vert = 0.2 }).Ok);
            _server.Send<BeginSearchReply>(new BeginSearchRequest { horz = 0.5, vert = 0.2 });
            Assert.True(_server.Next<StreamMessage>().Ok);
            _server.Send<BeginSearchReply>(new BeginSearchRequest { horz = 0.5, vert = 0.2 });
            _server.Send<BeginCancelSearchReply>(new BeginCancelSearchRequest());
            _server.Next<StreamMessage>(message => !message.Ok);

            Assert.Contains("\"RelativeAngles\"", _server.Send<GetSearchTypeListReply>(new GetSearchTypeListRequest()).search_type_list);
            GetRelativeSearchRangeListReply limits = _server.Send<GetRelativeSearchRangeListReply>(new GetRelativeSearchRangeListRequest());
            Assert.True(limits.horizontal_angle_minimum < limits.horizontal_angle_maximum && limits.vertical_angle_minimum < limits.vertical_angle_maximum);
            SearchReply outside = _server.Send<SearchReply>(new SearchRequest { horz = limits.horizontal_angle_maximum + 1, vert = 0.2 });
            Assert.Equal("HorizontalAngle has an invalid value", outside.ErrorMessage);
        }

        [Fact]
        public void RadioChannelAndNetworkIdAreSet()
        {
            Assert.True(_server.Send<SetRadioChannelReply>(new SetRadioChannelRequest { channel = 4 }).Ok);
            Assert.True(_server.Send<SetNetworkIdReply>(new SetNetworkIdRequest { networkid = 9 }).Ok);
        }

        /// <summary>
        /// With the compensator on, a tilt reading passes when either axis differs from zero; both
        /// at exactly zero fail.
        /// </summary>
        [Fact]
        public void TiltIsGiven_TheCompensatorIsSet()
        {
            Assert.True(_server.Send<SetTiltCompensatorReply>(new SetTiltCompensatorRequest { turn_on = true }).Ok);
            GetTiltObservationsReply tilt = _server.Send<GetTiltObservationsReply>(new GetTiltObservationsRequest());
            Assert.True(tilt.Ok && (tilt.sighting_axis != 0 || tilt.trunion_axis != 0));
        }

        /// <summary>
        /// The list must match exactly: each name in double quotes followed by one space, trailing
        /// space included. Setting On and then Off checks that both values are read back, and
        /// leaves the light off.
        /// </summary>
        [Fact]
        public void TrackLightStateSetIsGivenBack()
        {
            Assert.Equal("\"Off\" \"On\" ", _server.Send<GetTrackLightTypeListReply>(new GetTrackLightTypeListRequest()).track_light_type_list);
            foreach (string state in new[] { "On", "Off" })
            {
                _server.Send<SetTrackLightConfigurationReply>(new SetTrackLightConfigurationRequest { light_state = state });
                Assert.Equal(state, _server.Send<GetTrackLightStateReply>(new GetTrackLightStateRequest()).light_state);
            }
        }

        /// <summary>
        /// The model fields must be non-empty, the internal power level must lie between 0 and 100
        /// inclusive, and the pressure must be supported and positive.
        /// </summary>
        [Fact]
        public void InstrumentInformationIsGiven()
        {
            GetSensorModelNameReply model = _server.Send<GetSensorModelNameReply>(new GetSensorModelNameRequest());
            Assert.All(new[] { model.model, model.name, model.serial_number, model.firmware }, Assert.NotEmpty);
            GetPowerSourceReply power = _server.Send<GetPowerSourceReply>(new GetPowerSourceRequest());
            Assert.Equal("internal", power.power_source.type);
            Assert.InRange(power.power_source.level, 0, 100);
            GetPressureReply pressure = _server.Send<GetPressureReply>(new GetPressureRequest());
            Assert.True(pressure.supported && pressure.pressure > 0);
        }

        /// <summary>
        /// As with the DR ranges, the maximum follow time is itself accepted and one above it is
        /// refused.
        /// </summary>
        [Fact]
        public void LostTargetFollowTimesGiveTheLimits_ATimeOutsideThemFails()
        {
            GetLostTargetFollowTimesReply limits = _server.Send<GetLostTargetFollowTimesReply>(new GetLostTargetFollowTimesRequest());
            Assert.True(limits.minimum_time < limits.maximum_time);
            Assert.True(_server.Send<SetLostTargetFollowTimeReply>(new SetLostTargetFollowTimeRequest { follow_time = limits.maximum_time }).Ok);
            Assert.False(_server.Send<SetLostTargetFollowTimeReply>(new SetLostTargetFollowTimeRequest { follow_time = limits.maximum_time + 1 }).Ok);
        }

        /// <summary>
        /// Each malformed frame must still get a failed reply. A REQ socket cannot send again until
        /// its reply has come, so each Send that returns shows the server answered and went on
        /// serving. Four 0xFF bytes read as a little-endian Int32 give -1. The untyped Send keeps
        /// DeviceID 9999 instead of filling in the fixture's device.
        /// </summary>
        [Fact]
        public void ARequestForAnUnknownDeviceFails_AMalformedFrameFailsAndTheServerGoesOn()
        {
            // A negative length, a body that is no request, a frame shorter than its length field.
            foreach (byte[] frame in new[] { new byte[] { 0xFF, 0xFF, 0xFF, 0xFF }, new byte[] { 1, 0, 0, 0, 0 }, new byte[] { 1, 0 } })
            {
                Assert.False(_server.Send(frame).Ok);
            }

            Reply reply = _server.Send(new GetFaceRequest { DeviceID = 9999 });
            Assert.False(reply.Ok);
            Assert.Equal("Unknown device!", reply.ErrorMessage);
        }

        /// <summary>
        /// Both licence routes must end in UnauthorizedAccessException, the type that
        /// LicenseManager's Refusal builds.
        /// </summary>
        [Fact]
        public void LicensingIsRefused()
        {
            Assert.Throws<UnauthorizedAccessException>(() => Trimble12d.Licensing.LicenseOnline());
            Assert.Throws<UnauthorizedAccessException>(() => Trimble12d.Licensing.StepByStepLicensing(Path.Combine(Path.GetTempPath(), "licence.txt")));
        }
    }
}
