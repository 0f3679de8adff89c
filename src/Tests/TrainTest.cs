/*
 * Play-mode tests that build train infrastructure and check the resulting locomotive, wagons,
 * cargo, track reservations and movement. Some tests lay a straight track with a train factory on
 * it; others lay a closed loop through the track layer. Several tests repeat their checks after
 * SerializeAndDeserialize, so the state must survive a save and reload. Objects are created
 * through the inherited objectFactory and tileManager. The injected reactive collections are read
 * to count and reach the live factories, locomotives, wagons and tracks. Objects taken from those
 * collections are fetched again after a reload rather than kept across it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.TestTools;
using ModestTree;
using Zenject;
using UniRx;


namespace Tests
{
    public class TrainTest: AbstractMapBasedTest
    {
        [Inject]
        TrackLayer trackLayer;
        [Inject]
        InputManager inputManager;
        [Inject]
        SelectionController selectionController;

        /// <summary>
        /// The tests count and index these collections. Indices such as trainFactories[1] and
        /// locomotives[0] depend on the order the items sit in each collection.
        /// </summary>
        [Inject]
        ReactiveCollection<TrainFactoryCC> trainFactories;
        [Inject]
        ReactiveCollection<LocomotiveCC> locomotives;
        [Inject]
        ReactiveCollection<TrainWagonCC> wagons;
        [Inject]
        ReactiveCollection<TrackCC> tracks;
        
        
        [UnityTest]
        public IEnumerator BasicTrackSetupAndTrainBuilding()
        {
            // Yielded first so the base class's setup coroutine completes before anything is built
            // on the map.
            yield return CreateBonfire();

            BuildTrackAndFactory();

            RunGeneralConsistencyTests();

            // Test parts
            Assert.IsEqual(trainFactories.Count(), 4);
            // The second factory in the collection is expected to sit between two others, so both
            // attachedTo and attachedFrom must be set. GetAll from it must return the whole group
            // of four.
            TrainFactoryCC tf = trainFactories[1];
            Assert.IsNotNull(tf);

            Assert.IsNotNull(tf.attachedTo);
            Assert.IsNotNull(tf.attachedFrom);
            Assert.IsNotNull(tf.GetHead());
            Assert.IsEqual(tf.GetAll().Count(), 4);
            
            // The counts below are checked without yielding a frame, so BuildTrain must create the
            // locomotive and wagons at once.
            tf.BuildTrain();
            RunGeneralConsistencyTests();
            Assert.IsEqual(locomotives.Count(), 1);
            Assert.IsEqual(wagons.Count(), 4);
            LocomotiveCC loc = locomotives[0];
            // The locomotive must stand on the base class's Tile53 with its x rotation close to 0.
            Assert.IsEqual(tileManager.Get(loc), Tile53);
            Assert.IsApproximately(loc.transform.rotation.eulerAngles.x, 0);

            yield return null;
        }
        
        [UnityTest]
        public IEnumerator BasicTrackSetupAndTrainBuildingSeri()
        {
            yield return CreateBonfire();

            BuildTrackAndFactory();
            
            // The first round trip happens before BuildTrain, so the links of the factory group
            // must survive a reload. The second, after BuildTrain, covers the built train.
            yield return SerializeAndDeserialize();

            RunGeneralConsistencyTests();
            
            // Test parts
            Assert.IsEqual(trainFactories.Count(), 4);
            TrainFactoryCC tf = trainFactories[1];
            Assert.IsNotNull(tf);

            Assert.IsNotNull(tf.attachedTo);
            Assert.IsNotNull(tf.attachedFrom);
            Assert.IsNotNull(tf.GetHead());
            Assert.IsEqual(tf.GetAll().Count(), 4);
            
            tf.BuildTrain();
            
            yield return SerializeAndDeserialize();
            
            RunGeneralConsistencyTests();
            
            Assert.IsEqual(locomotives.Count(), 1);
            Assert.IsEqual(wagons.Count(), 4);
            LocomotiveCC loc = locomotives[0];
            Assert.IsEqual(tileManager.Get(loc), Tile53);
            Assert.IsApproximately(loc.transform.rotation.eulerAngles.x, 0);

            yield return null;
        }

        [UnityTest]
        public IEnumerator UnloadedWagonStaysEmptyAfterReload()
        {
            yield return CreateBonfire();
            BuildTrackAndFactory();
            this.trainFactories[0].BuildTrain();
            yield return null;
            // A log created on a cargo wagon's tile is loaded into that wagon.
            GameObject log = objectFactory.Create(objectTypeRepo.Get("log"), tileManager.Get(5, 2));
            // Exactly one wagon may hold the log; a count of two would mean the same object was
            // loaded into two wagons.
            Assert.IsEqual(wagons.Count(w => w.cargo == log), 1);
            yield return SerializeAndDeserialize();
            // Unloaded as an inserter does, then dropped on another tile.
            TrainWagonCC wagon = wagons.Single(w => w.cargo != null);
            log = wagon.cargo;
            // Order matters: the wagon releases the cargo, the tile it stood on processes the
            // pickup, then the position is moved to Tile33 before ProcessDrop, so the object's
            // position matches the tile it is dropped on.
            wagon.UnloadCargo();
            tileManager.Get(log).ProcessPickup(log);
            log.transform.position = Tile33;
            Tile33.ProcessDrop(log);
            yield return SerializeAndDeserialize();
            // After the second reload no wagon may have cargo back, and Tile33 must hold exactly
            // the one dropped log.
            Assert.That(wagons.All(w => w.cargo == null));
            Assert.IsEqual(Tile33.itemsOnTile.Count(), 1);
        }

        /// <summary>
        /// Lays ten straight track pieces along x = 5 for z = 0 through 9 (both bounds inclusive).
        /// It then places four TrainFactory pieces on the first four of those tiles, z = 0 through
        /// 3. Four factories is what the Count() and GetAll().Count() checks expect, and track
        /// running on to z = 9 gives DriveTrain room to pass z = 7.
        /// </summary>
        private void BuildTrackAndFactory()
        {
            // Build Track
            for (int i = 0; i <= 9; i++)
            {
                this.objectFactory.Create("TracksStraight", 5, i, null);
            }

            // Build FACTORY
            for (int i = 0; i <= 3; i++)
            {
                this.objectFactory.Create("TrainFactory", 5, i, null);
            }
        }

        [UnityTest]
        public IEnumerator DriveTrain()
        {
            yield return CreateBonfire();

            BuildTrackAndFactory();

            // Build train
            this.trainFactories[0].BuildTrain();
            // One frame passes between building and the state checks.
            yield return null;

            RunGeneralConsistencyTests();
            
            // Test parts
            LocomotiveCC loc = locomotives[0];
            // The locomotive carries its own TrainWagonCC, whose track connection must report
            // CanDrive() false while the train is stopped.
            TrainWagonCC loctw = loc.GetComponent<TrainWagonCC>();
            Assert.IsNotNull(loc);
            Assert.IsNotNull(loctw);
            Assert.IsNotNull(loc.train);
            Assert.IsEqual(loc.train.locomotive, loc);
            Assert.IsEqual(loc.train.wagons.Count, 4);
            // Expected state right after building: stopped, inactive, not cargo-locked,
            // ShouldDrive() false and speed under 0.1.
            Assert.IsEqual(loc.state, LocomotiveCC.TrainState.Stopped);
            Assert.IsEqual(loc.active, false);
            Assert.IsEqual(loc.cargoLocked, false);
            Assert.IsEqual(loc.ShouldDrive(), false);
            Assert.That(loc.speed < 0.1f);

            Assert.IsNotNull(loctw);
            Assert.IsEqual(loctw.trackConnection.CanDrive(), false);

           
            // Setting active is what starts the train. After 1.5 seconds ShouldDrive() must be
            // true and speed above 0.1.
            loc.active = true;
            yield return new WaitForSeconds(1.5f);
            Assert.IsEqual(loc.ShouldDrive(), true);
            Assert.That(loc.speed > 0.1f);
            

            // Wait until train has arrived at around the middle
            yield return new WaitUntilWithTimeout(()=> loc.transform.position.z > 7, "Train Drive",15);

            // WaitUntilWithTimeout does not throw on timeout; it logs an error and resumes, so
            // these checks still run. Unity's test runner fails a test on an unexpected logged
            // error.
            RunGeneralConsistencyTests();
            
            // Test if all wagons followed
            foreach (TrainWagonCC tw in wagons)
            {
                 // Every wagon must be past z = 2, which shows the wagons followed the locomotive
                 // and none stayed at the start.
                 Assert.That(tw.transform.position.z > 2);
            }            
        }
        
        [UnityTest]
        public IEnumerator DriveTrainReservation()
        {
            yield return CreateBonfire();

            BuildTrackAndFactory();

            // Build train
            this.trainFactories[0].BuildTrain();
            // Checked right after BuildTrain and before activation: no track piece may be reserved
            // yet.
            Assert.IsEqual(tracks.Count(t => t.trainOnTrack != null), 0);

            // Test parts
            LocomotiveCC loc = locomotives[0];
            TrainWagonCC loctw = loc.GetComponent<TrainWagonCC>();
                 
            loc.active = true;
            yield return new WaitForSeconds(0.5f);
            
            // Half a second after activation, exactly four track pieces must have a train on them.
            Assert.IsEqual(tracks.Count(t => t.trainOnTrack != null), 4);

        }

        [NUnit.Framework.Ignore("LocomotiveCC sets speed to 0 on load and the wagons find their track again only after 11 fixed steps, so ShouldDrive() and speed > 0.1 just after a reload need long real-time load frames")]
        [UnityTest]
        public IEnumerator DriveTrainSeri()
        {
            yield return CreateBonfire();

            BuildTrackAndFactory();

            // Build train
            this.trainFactories[0].BuildTrain();
            yield return null;
            
            // The test reloads three times: before the state checks, 1.5 seconds after activation,
            // and after the train passes z = 7.
            yield return SerializeAndDeserialize();
            yield return null;

            RunGeneralConsistencyTests();
            
            // Test parts
            LocomotiveCC loc = locomotives[0];
            TrainWagonCC loctw = loc.GetComponent<TrainWagonCC>();
            Assert.IsNotNull(loc);
            Assert.IsNotNull(loctw);
            Assert.IsNotNull(loc.train);
            Assert.IsEqual(loc.train.locomotive, loc);
            Assert.IsEqual(loc.train.wagons.Count, 4);
            Assert.IsEqual(loc.state, LocomotiveCC.TrainState.Stopped);
            Assert.IsEqual(loc.active, false);
            Assert.IsEqual(loc.cargoLocked, false);
            Assert.IsEqual(loc.ShouldDrive(), false);
            Assert.That(loc.speed < 0.1f);

            Assert.IsNotNull(loctw);
            Assert.IsEqual(loctw.trackConnection.CanDrive(), false);

           
            loc.active = true;
            yield return new WaitForSeconds(1.5f);
            
            yield return SerializeAndDeserialize();

            RunGeneralConsistencyTests();
            
            // loc is fetched from locomotives again after each reload; the reference taken before
            // it is not reused.
            loc = locomotives[0];
            
            Assert.IsEqual(loc.ShouldDrive(), true);
            Assert.That(loc.speed > 0.1f);
            
            // Wait until train has arrived at around the middle
            yield return new WaitUntilWithTimeout(()=> loc.transform.position.z > 7, "Train Drive",15);
            
            yield return SerializeAndDeserialize();

            RunGeneralConsistencyTests();
            
            loc = locomotives[0];
            
            // Test if all wagons followed
            foreach (TrainWagonCC tw in wagons)
            {
                 Assert.That(tw.transform.position.z > 2);
            }            
        }

        [UnityTest]
        public IEnumerator TrackLayerTest()
        {
            yield return CreateBonfire();

            // Build NODES to start new track
            for (int i = 0; i <= 3; i++)
            {
                // The four TrainFactory pieces at x = 2, z = 0..3 are the node the new track
                // starts from. The selected tile (2, 4) lies just beyond the last of them.
                this.objectFactory.Create("TrainFactory", 2, i, null);
            }

            // StartNewTrack must put the input manager into a DoDebugBuild action. SelectTile then
            // sets the static TrackLayer start state.
            trackLayer.StartNewTrack();
            Assert.That(inputManager.currentAction != null);
            Assert.That(inputManager.currentAction is DoDebugBuild);

            RunGeneralConsistencyTests();

            // Now select node
            selectionController.SelectTile(tileManager.Get(2, 4));
            Assert.IsApproximately(TrackLayer.rotation, 0, 0.00001f);
            Assert.IsApproximately(TrackLayer.lastPosition, new Vector3(2, 0, 4), 0.001f);
            // lastPosition is the newest piece, and nextPosition the tile one step further along
            // the heading. Rotation 0 heads along +z, so (2,0,4) leads to (2,0,5).
            Assert.IsApproximately(TrackLayer.nextPosition, new Vector3(2, 0, 5), 0.001f);

            // Each GoStraight advances lastPosition one tile along the heading, so these two calls
            // take it from (2,0,4) to (2,0,6).
            trackLayer.GoStraight();
            RunGeneralConsistencyTests();
            
            trackLayer.GoStraight();
            Assert.IsApproximately(TrackLayer.lastPosition, new Vector3(2, 0, 6), 0.001f);

            // GoRight also advances one tile, to (2,0,7), and turns the heading clockwise. The
            // next GoStraight therefore moves along +x, to (3,0,7).
            trackLayer.GoRight();
            Assert.IsApproximately(TrackLayer.lastPosition, new Vector3(2, 0, 7), 0.001f);
            
            trackLayer.GoStraight();
            Assert.IsApproximately(TrackLayer.lastPosition, new Vector3(3, 0, 7), 0.001f);

            trackLayer.GoStraight();
            trackLayer.GoStraight();

            Assert.IsApproximately(TrackLayer.lastPosition, new Vector3(5, 0, 7), 0.001f);
            // Second right turn lands on (6,0,7); the heading is now -z.
            trackLayer.GoRight();
            Assert.IsApproximately(TrackLayer.lastPosition, new Vector3(6, 0, 7), 0.001f);

            trackLayer.GoStraight();
            Assert.IsApproximately(TrackLayer.lastPosition, new Vector3(6, 0, 6), 0.001f);

            // Third right turn lands on (6,0,5); the heading is now -x.
            trackLayer.GoRight();
            Assert.IsApproximately(TrackLayer.lastPosition, new Vector3(6, 0, 5), 0.001f);

            trackLayer.GoStraight();
            Assert.IsApproximately(TrackLayer.lastPosition, new Vector3(5, 0, 5), 0.001f);

            trackLayer.GoStraight();
            Assert.IsApproximately(TrackLayer.lastPosition, new Vector3(4, 0, 5), 0.001f);
            trackLayer.GoStraight();

            Assert.IsApproximately(TrackLayer.lastPosition, new Vector3(3, 0, 5), 0.001f);

            // The fourth right turn lands on (2,0,5), the tile the first GoStraight covered, which
            // closes the loop.
            trackLayer.GoRight();
            Assert.IsApproximately(TrackLayer.lastPosition, new Vector3(2, 0, 5), 0.001f);
        }
        
        [UnityTest]
        public IEnumerator DriveAroundCorners()
        {
            yield return CreateBonfire();

            // Build NODES to start new track
            for (int i = 0; i <= 3; i++)
            {
                this.objectFactory.Create("TrainFactory", 2, i, null);
            }

            trackLayer.StartNewTrack();
            selectionController.SelectTile(tileManager.Get(2, 4));
            Assert.IsApproximately(TrackLayer.lastPosition, new Vector3(2, 0, 4), 0.001f);

            // Build circle
            trackLayer.GoStraight();
            trackLayer.GoStraight();

            trackLayer.GoRight();
            trackLayer.GoStraight();

            trackLayer.GoStraight();
            trackLayer.GoStraight();
            trackLayer.GoRight();
            trackLayer.GoStraight();

            trackLayer.GoRight();
            trackLayer.GoStraight();
            trackLayer.GoStraight();
            trackLayer.GoStraight();

            Assert.IsApproximately(TrackLayer.lastPosition, new Vector3(3, 0, 5), 0.001f);

            RunGeneralConsistencyTests();

            // Build train
            this.trainFactories[0].BuildTrain();

            yield return null;
            
            RunGeneralConsistencyTests();
            
            // Test if it drives around the corner
            LocomotiveCC loc = locomotives[0];
            // The locomotive must come within 0.5 units of each waypoint, in order, within 10
            // seconds each. The waypoints are (2,6) on the first leg, (5,7) along the top, (4,5)
            // on the way back and (2.5,5) near the track's end.
            loc.active = true;

            // First corner
            yield return new WaitUntilWithTimeout
                (() => (loc.transform.position - new Vector3(2, 0, 6)).magnitude < 0.5f, "Waypoint 1",10);
            RunGeneralConsistencyTests();

            // Second corner
            yield return new WaitUntilWithTimeout(()
                => (loc.transform.position - new Vector3(5, 0, 7)).magnitude < 0.5f, "Waypoint 2",10);
            RunGeneralConsistencyTests();

            // Third corner
            yield return new WaitUntilWithTimeout(()
                => (loc.transform.position - new Vector3(4, 0, 5)).magnitude < 0.5f, "Waypoint 3",10);
            RunGeneralConsistencyTests();

            // Fourth corner
            yield return new WaitUntilWithTimeout(()
                => (loc.transform.position - new Vector3(2.5f, 0, 5)).magnitude < 0.5f, "Waypoint 1",10);
        }
    }
}
