/*
 * Drives a race event through the on-screen controls. It presses and drags the SteeringWheel image
 * to steer, presses BrakeBTN for the handbrake and brake, and advances time with single
 * Engine.Step frames or scripted waits. Each test calls LoadEvent first; it loads the event scene
 * and stores the car and its CarController, which the Gear helper and the assertions use. Checks
 * cover the controller's drift time and initiation count, the status text, the particles, the tire
 * trails, the camera, the engine revs and a private gear field read by reflection. Steer converts
 * an angle into a drag point on a circle around the wheel's centre.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Driving an event, and the rules it rests on: drift states, handbrake and foot brake,
/// gear bands.
/// </summary>
public class DrivingTests : Game
{
    /// <summary>
    /// Set by LoadEvent and reused by Gear and the assertions. Reading them before LoadEvent runs
    /// in a test gives null.
    /// </summary>
    private GameObject car;
    private CarController controller;

    [Fact]
    public void ChosenCarWeavesToTheFinishWithDriftStatesGearsTrailsAndFollowCamera()
    {
        // With selectedCar set to 2, only "Car3(Clone)" is spawned, and the default Car1 is
        // absent.
        PlayerPrefs.SetInt("selectedCar", 2);
        LoadEvent("Car3(Clone)");
        Assert.Null(GameObject.Find("Car1(Clone)"));
        var engine = car.GetComponent<RealisticEngineSound_mobile>();
        var line = Find<LineManager>("LineNode");
        Transform rig = GameObject.Find("CameraRig").transform;
        Run("wait 1");
        // The car is still at z 0 (to one decimal place), and the engine idles at 1200 rpm before
        // the event begins.
        Assert.Equal(0, car.transform.position.z, 1);
        Assert.Equal(1200, engine.engineCurrentRPM);

        Run("EventManager Begin\nwait 1.4");
        Assert.Equal("READY", Find<Text>("EventText").text);
        Assert.True(Find<Image>("SteeringWheel").enabled);
        Run("wait 0.1");
        Assert.Equal("GO", Find<Text>("EventText").text);
        // Pressing at (550, 300) touches the point Steer(0) drags to, 150 pixels right of the
        // centre (400, 300).
        Run("wait 2\npress SteeringWheel 550 300");
        Assert.InRange(engine.engineCurrentRPM, 2000, 7000);
        Assert.True(car.transform.position.z > 10);

        // Runs twelve turns that alternate ±35° with a 0.2 s handbrake tap, then takes 54 frames
        // each. On every frame the status text must match the drift time: 0 gives empty, 2.9 gives
        // INITIATION, 12 gives DRIFT, and 12.1 gives CONNECTED DRIFT.
        for (int turn = 0; turn < 12; turn++)
        {
            Steer(turn % 2 == 0 ? 35 : -35);
            Run("press BrakeBTN\nwait 0.2\nrelease BrakeBTN");

            for (int frame = 0; frame < 54; frame++)
            {
                Engine.Step();
                float drift = controller.driftTime;
                Assert.Equal(drift == 0 ? "" : drift < 3 ? "INITIATION" : drift <= 12 ? "DRIFT" : "CONNECTED DRIFT", Find<Text>("StatusText").text);
            }

            // Midway, at turn 6, it checks the following. Two trails hang two levels under the car
            // and both smoke systems play. The rig is 8–20 units behind the car, about 12 up and
            // within 3 units sideways. The car is in gear 3 at 27–28.5 speed.
            if (turn == 6)
            {
                TireTrail[] trails = UnityEngine.Object.FindObjectsOfType<TireTrail>(false);
                Assert.Equal(2, trails.Length);
                Assert.All(trails, t => Assert.Same(car.transform, t.transform.parent.parent));
                Assert.True(controller.smokeParticles[0].isPlaying && controller.smokeParticles[1].isPlaying);
                Assert.InRange(rig.position.z, car.transform.position.z - 20, car.transform.position.z - 8);
                Assert.InRange(rig.position.y, 11.5f, 12.5f);
                Assert.InRange(rig.position.x - car.transform.position.x, -3, 3);
                Assert.Equal(3, Gear());
                Assert.InRange(car.GetComponent<Rigidbody>().velocity.magnitude, 27, 28.5f);
            }
        }

        // One initiation over all twelve turns means the taps kept linking them into a single
        // drift.
        Assert.Equal(1, controller.initiations);
        Assert.Equal("CONNECTED DRIFT", Find<Text>("StatusText").text);
        Steer(0);

        // Straightens and steps at most 250 frames, stopping as soon as the event text reads
        // FINISH.
        for (int frame = 0; frame < 250 && Find<Text>("EventText").text != "FINISH"; frame++)
        {
            Engine.Step();
        }

        Assert.Equal("FINISH", Find<Text>("EventText").text);
        Assert.InRange(car.transform.position.z, 490, 500);
        Assert.InRange(line.records.Count, 6, 8);
        Assert.InRange(line.GetAverageDist(), 3, 10);
        Run("wait 1.5");
        Assert.Equal("PLATINUM", Find<Text>("MedalText").text);
    }

    [Fact]
    public void BarrierHitShakesTheCameraThenItSettles()
    {
        // Steer(90) drags to (400, 450), since cos 90° = 0 and sin 90° = 1. This turns hard until
        // the car reaches a barrier.
        LoadEvent("Car1(Clone)");
        Run("EventManager Begin\nwait 4\npress SteeringWheel 550 300");
        Steer(90);
        Transform camera = GameObject.Find("GameCamera").transform;

        // Before the impact haptic is logged, the camera must sit at its rest position on every
        // frame. Afterwards it must be offset, and it must settle within 0.5 s.
        for (int frame = 0; frame < 300 && !output.ToString().Contains("Haptic: MediumImpact"); frame++)
        {
            Assert.Equal(Vector3.zero, camera.localPosition);
            Engine.Step();
        }

        Assert.Contains("Haptic: MediumImpact", output.ToString());
        Assert.True(car.transform.position.x < -44);
        Assert.True(camera.localPosition.magnitude > 0.001f);
        Assert.True(controller.impactSource.isPlaying);
        Assert.True(controller.dirtParticles[0].isPlaying);
        Assert.False(controller.smokeParticles[0].isPlaying);
        Run("wait 0.5");
        Assert.Equal(Vector3.zero, camera.localPosition);
    }

    [Fact]
    public void TireTrailsStayFiveSecondsAfterADriftThenGoBackToThePoolForTheNext()
    {
        LoadEvent("Car1(Clone)");
        Run("EventManager Begin\nwait 3.5\npress SteeringWheel 550 300");
        Steer(35);
        Run("wait 1");
        Steer(0);

        // Steps until the smoke stops, at most 100 frames, which marks the drift's end. The two
        // trails are then detached from the car but still active.
        for (int frame = 0; frame < 100 && controller.smokeParticles[0].isPlaying; frame++)
        {
            Engine.Step();
        }

        TireTrail[] trails = UnityEngine.Object.FindObjectsOfType<TireTrail>(false);
        Assert.Equal(2, trails.Length);
        Assert.All(trails, t => Assert.Null(t.transform.parent));
        // The trails must still be present at 4.8 s and gone by 5.1 s.
        Run("wait 4.8");
        Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<TireTrail>(false).Length);
        Run("wait 0.3");
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<TireTrail>(false));

        Steer(-35);
        Run("wait 1");
        Assert.Equal(2, controller.initiations);
        // The next drift must reuse the very same two trail objects, compared after sorting by
        // hash. Counting inactive objects too still gives two, so no new trails were made.
        Assert.Equal(trails.OrderBy(t => t.GetHashCode()), UnityEngine.Object.FindObjectsOfType<TireTrail>(false).OrderBy(t => t.GetHashCode()));
        Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<TireTrail>(true).Length);
    }

    [Theory]
    [InlineData(true, 1, "DRIFT")]
    [InlineData(false, 3, "INITIATION")]
    public void HandbrakeTapLowersTheDriftThresholdAndLinksTheTurnsIntoOneDrift(bool tap, int initiations, string status)
    {
        LoadEvent("Car1(Clone)");
        Run("EventManager Begin\nwait 3.5\npress SteeringWheel 550 300");

        for (int turn = 0; turn < 4; turn++)
        {
            // The first turn is a gentle 15°. With a tap it already initiates; without one it does
            // not. Later turns alternate ±35°, giving three separate drifts without taps against
            // one linked drift with them.
            Steer(turn == 0 ? 15 : turn % 2 == 0 ? 35 : -35);
            Run(tap ? "press BrakeBTN\nwait 0.2\nrelease BrakeBTN\nwait 1.1" : "wait 1.3");
            Assert.True(turn > 0 || controller.initiations == (tap ? 1 : 0));
        }

        Assert.Equal(initiations, controller.initiations);
        Assert.Equal(status, Find<Text>("StatusText").text);
        Assert.True(car.GetComponent<Rigidbody>().velocity.magnitude > 20);
    }

    [Fact]
    public void HeldBrakeStopsTheDriftClockUntilTheHandbrakeTimeEndsTheDriftAndSlowsTheCar()
    {
        LoadEvent("Car1(Clone)");
        Run("EventManager Begin\nwait 3.5\npress SteeringWheel 550 300");
        Steer(35);
        // While the brake is held, the drift clock stops at 0.5–0.62 s and the car nearly stops
        // with revs of 700–1200. After 0.6 s more, the smoke ends and the status turns red.
        // Releasing the brake lets the car speed back up.
        Run("press BrakeBTN\nwait 1.5");
        Assert.Equal(1, controller.initiations);
        Assert.InRange(controller.driftTime, 0.5f, 0.62f);
        Assert.True(car.GetComponent<Rigidbody>().velocity.magnitude < 2);
        Assert.InRange(car.GetComponent<RealisticEngineSound_mobile>().engineCurrentRPM, 700, 1200);
        Assert.True(controller.smokeParticles[0].isPlaying);
        Run("wait 0.6");
        Assert.False(controller.smokeParticles[0].isPlaying);
        Assert.Equal(Color.red, Find<Text>("StatusText").color);
        Run("release BrakeBTN\nwait 2");
        Assert.True(car.GetComponent<Rigidbody>().velocity.magnitude > 10);
    }

    [Fact]
    public void GearsShiftOnlyInTheirSpeedBandsAndEachUpshiftDropsTheRevs()
    {
        LoadEvent("Car1(Clone)");
        Run("EventManager Begin\nwait 1.5");
        var rb = car.GetComponent<Rigidbody>();
        var engine = car.GetComponent<RealisticEngineSound_mobile>();
        var shifts = new List<int>();

        // Runs 700 frames. On frame 200 it presses the brake and on frame 330 it releases it,
        // instead of stepping on those frames. Each gear change is checked against the speed
        // measured before that frame.
        for (int frame = 0; frame < 700; frame++)
        {
            float speed = rb.velocity.magnitude;
            int gear = Gear();

            if (frame == 200 || frame == 330)
            {
                Run(frame == 200 ? "press BrakeBTN" : "release BrakeBTN");
            }
            else
            {
                Engine.Step();
            }

            if (Gear() != gear)
            {
                shifts.Add(Gear());
                // Allowed bands: gear 0 below 1, gear 1 below 10, gear 2 from above 15 up to 20,
                // and gear 3 above 25.
                Assert.True(Gear() == 0 ? speed < 1 : Gear() == 1 ? speed < 10 : Gear() == 2 ? speed > 15 && speed <= 20 : speed > 25, "gear " + Gear() + " at " + speed);

                // After an upshift, one extra frame is stepped and counted. The revs must then
                // fall below 75% of the previous value; for example, 6000 must drop under 4500.
                if (Gear() > gear)
                {
                    float revs = engine.engineCurrentRPM;
                    Engine.Step();
                    frame++;
                    Assert.True(engine.engineCurrentRPM < revs * 0.75f);
                }
            }
        }

        // The gears go up to 2, come down through 1 to 0 under braking, then climb again to 3.
        Assert.Equal(new[] { 1, 2, 1, 0, 1, 2, 3 }, shifts);
    }

    private void LoadEvent(string carName)
    {
        Load("TheOval_Event_1");
        car = GameObject.Find(carName);
        controller = car.GetComponent<CarController>();
    }

    private int Gear()
    {
        // GetField returns null if the private field "gear" is renamed, so the read then throws.
        // The cast requires an int field.
        return (int)typeof(CarController).GetField("gear", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(controller);
    }

    private static void Steer(double degrees)
    {
        // The drag point lies on a circle of radius 150 around (400, 300), with the angle measured
        // from the press point (550, 300). For 35°, 400 + 150 × 0.819 rounds to 523 and 300 + 150
        // × 0.574 rounds to 386.
        double angle = degrees * Math.PI / 180;
        Run("drag SteeringWheel " + (int)Math.Round(400 + 150 * Math.Cos(angle)) + " " + (int)Math.Round(300 + 150 * Math.Sin(angle)));
    }
}
