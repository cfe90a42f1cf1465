/*
 * Drives a NodeManager in two ways: through sentences passing from the parser via the distributor,
 * and through direct calls that set the local fix and add and move nodes. The checks cover
 * waypoints, the Updated and Reset events, and each node's distance, bearing and age relative to
 * the local fix, including a local time that wraps past midnight.
 */
using System.Collections.Generic;
using EvtaTec;
using NMEAToolkit;
using Xunit;

namespace ArmadilloWizard.Tests.EvtaTec
{
    public class NodeManagerTests
    {
        [Fact]
        public void DistributedSentencesDriveWaypointsResetAndUpdates()
        {
            StringDistributor d = new StringDistributor();
            NMEAParser p = new NMEAParser();
            p.NewString = d;
            NodeManager nm = new NodeManager();
            // NodeManager sees every checksummed sentence through the generic event.
            d.DistributeString += nm.ParseNMEAString;
            WaypointEventArgs wp = null;
            int updated = 0, reset = 0;
            nm.WayPoint += (s, e) => wp = e;
            nm.Updated += s => updated++;
            nm.Reset += s => reset++;
            nm.AddNode("MF", new mapNode(), null);

            // S and W make both decoded values negative: 4807.038 becomes -48.1173 and 01131.000
            // becomes -11.516667.
            NMEAParserTests.Send(p, "$GPWPL,4807.038,S,01131.000,W,HOME*");
            Assert.Equal("HOME", wp.Text);
            Assert.Equal(-48.1173, wp.Latitude, 6);
            Assert.Equal(-11.516667, wp.Longitude, 6);

            // An AGMRT sentence alone raises no Updated; after the two GGA sentences that follow,
            // exactly one has fired.
            NMEAParserTests.Send(p, "$AGMRT,1*");
            Assert.Equal(0, updated);
            NMEAParserTests.Send(p, "$GPGGA,1*");
            NMEAParserTests.Send(p, "$GPGGA,1*");
            Assert.Equal(1, updated);

            // This sentence raises Reset once and clears the node added above.
            NMEAParserTests.Send(p, "$AGMDRAINO*");
            Assert.Equal(1, reset);
            Assert.Equal(0, nm.Count);
        }

        [Fact]
        public void NodesTrackDistanceBearingAndAgeAgainstTheLocalFix()
        {
            NodeManager nm = new NodeManager();
            List<string> added = new List<string>(), moved = new List<string>();
            int localMoves = 0;
            nm.Add += (s, e) => added.Add(e.Key);
            nm.Move += (s, e) => moved.Add(e.Key);
            nm.LocalMove += s => localMoves++;

            // Times are hhmmss: 235950 is 23:59:50.
            nm.SetLocalPosition(51.0, -114.0, 235950, null);
            mapNode node = new mapNode();
            nm.AddNode("MF", node, null);
            // A second node under an existing key is ignored, as is moving an unknown key, so only
            // the first MF raises Add and Move.
            nm.AddNode("MF", new mapNode(), null);
            nm.MoveNode("XX", 1.0, 1.0, 1.0, 1, null);
            nm.MoveNode("MF", 52.0, -114.0, 30.0, 235940, null);
            Assert.Equal(new[] { "MF" }, added);
            Assert.Equal(new[] { "MF" }, moved);
            Assert.Same(node, nm["MF"]);
            Assert.Null(nm[1]);
            // One degree of latitude due north gives a distance of 69.18 and a bearing of 0; the
            // age is 23:59:50 minus 23:59:40.
            Assert.Equal(69.18, node.Distance, 2);
            Assert.Equal(0.0, node.Bearing, 6);
            Assert.Equal(10u, node.Age);

            // 00:00:05 is not on the 10 s grid: only the age moves, across midnight
            nm.SetLocalPosition(51.5, -114.0, 5, null);
            Assert.Equal(69.18, node.Distance, 2);
            // 00:00:05 is 25 s after the node's 23:59:40 fix.
            Assert.Equal(25u, node.Age);
            nm.SetLocalPosition(51.5, -114.0, 10, null);
            // At 00:00:10 the distance is recomputed from 51.5, half a degree from the node.
            Assert.Equal(34.59, node.Distance, 2);
            Assert.Equal(30u, node.Age);
            Assert.Equal(10u, nm.LocalTimeSecs);
            // Each of the three SetLocalPosition calls raises LocalMove.
            Assert.Equal(3, localMoves);
        }
    }
}
