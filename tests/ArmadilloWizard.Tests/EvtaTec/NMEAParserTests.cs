/*
 * Feeds text to an NMEAParser wired to a StringDistributor and checks which events the distributor
 * raises. The generic DistributeString fires for a sentence with a valid checksum, and a typed
 * event per response kind fires only once that kind's fields parse. The cases cover sentences
 * split across chunks, line-end variants, leading noise, wrong or missing checksums, unparsable
 * fields, and the field values of every response type. Send is shared with NodeManagerTests so
 * test sentences can be written without their checksum.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using NMEAToolkit;
using NMEAToolkit.Response;
using Xunit;

namespace ArmadilloWizard.Tests.EvtaTec
{
    public class NMEAParserTests
    {
        /// <summary>Sends "$...*" with its checksum and CR LF.</summary>
        internal static void Send(NMEAParser parser, string sentence)
        {
            // AddCRC fills in the checksum after the star; the CR LF is what lets the parser treat
            // the sentence as complete.
            parser.ParseData(NMEAStringTools.AddCRC(sentence) + "\r\n");
        }

        [Fact]
        public void SentencesSplitAcrossChunksAreJoined()
        {
            StringDistributor d = new StringDistributor();
            NMEAParser p = new NMEAParser();
            // The parser hands each complete sentence to whatever is assigned to NewString.
            p.NewString = d;
            List<string> got = new List<string>();
            // The sender passed to handlers is the distributor itself.
            d.DistributePARAM += (s, e) => { Assert.Same(d, s); got.Add(e.Message.ParamType + "=" + e.Message.ParamValue); };
            // The third sentence has no line end, so it stays buffered and is never distributed.
            // The second sentence ends in LF, followed by an empty CR LF line.
            string data = "$AGM,PARAM,17,HM-0001*07\r\n$lorvenor,PARAM,5,a, b*48\n\r\n$AGM,PARAM,3,J";
            // The chunks are "$AGM,", then "PARAM,17,HM-0001*07\r", then the rest. The first
            // sentence's start is split from its body, and its CR and LF land in different chunks.
            foreach (string chunk in new[] { data.Substring(0, 5), data.Substring(5, 20), data.Substring(25) })
                p.ParseData(chunk);
            // Parameter 17 is reported as AGMNAME and 5 as SITECOMMENTS. The second sentence gets
            // through despite its different prefix, and the comma inside "a, b" stays in the
            // value.
            Assert.Equal(new[] { "AGMNAME=HM-0001", "SITECOMMENTS=a, b" }, got);
        }

        /// <summary>
        /// CR LF and LF alone both end a sentence, and text before the $ is skipped. A wrong or
        /// missing checksum suppresses both events, while a valid sentence with an unparsable
        /// voltage raises only the generic one.
        /// </summary>
        [Theory]
        [InlineData("$AGM,STATEBATTERY,15.8*43\r\n", 1, 1)]
        [InlineData("$AGM,STATEBATTERY,15.8*43\n", 1, 1)]
        [InlineData("xx$AGM,STATEBATTERY,15.8*43\r\n", 1, 1)]
        [InlineData("$AGM,STATEBATTERY,15.8*44\r\n", 0, 0)]
        [InlineData("$AGM,STATEBATTERY,15.8\r\n", 0, 0)]
        [InlineData("$AGM,STATEBATTERY,abc*31\r\n", 1, 0)]
        public void ChecksumAndFieldsDecideWhatIsDistributed(string data, int anyCount, int typedCount)
        {
            StringDistributor d = new StringDistributor();
            NMEAParser p = new NMEAParser();
            p.NewString = d;
            int any = 0, typed = 0;
            d.DistributeString += (s, e) => any++;
            d.DistributeSTATEBATTERY += (s, e) => typed++;
            p.ParseData(data);
            Assert.Equal(anyCount, any);
            Assert.Equal(typedCount, typed);
        }

        [Fact]
        public void EachResponseTypeReadsItsFields()
        {
            CultureInfo old = Thread.CurrentThread.CurrentCulture;
            // de-DE uses a decimal comma, so values such as 15.8 and the coordinates parsing
            // correctly shows that fields are read independently of the thread culture.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                StringDistributor d = new StringDistributor();
                NMEAParser p = new NMEAParser();
                p.NewString = d;
                List<NMEAResponse> m = new List<NMEAResponse>();
                d.DistributeIDENT += (s, e) => m.Add(e.Message);
                d.DistributeDEFAULT += (s, e) => m.Add(e.Message);
                d.DistributePOWERSTAT += (s, e) => m.Add(e.Message);
                d.DistributeSTATEBATTERY += (s, e) => m.Add(e.Message);
                d.DistributeSTATEGPS += (s, e) => m.Add(e.Message);
                d.DistributeSTATEGPSFIX += (s, e) => m.Add(e.Message);
                d.DistributeSTATERTCTIME += (s, e) => m.Add(e.Message);
                d.DistributeSTATEINAND += (s, e) => m.Add(e.Message);
                d.DistributeSTATEMONITOR += (s, e) => m.Add(e.Message);
                d.DistributeSTATEHFP += (s, e) => m.Add(e.Message);
                d.DistributeSTREAMSTAT += (s, e) => m.Add(e.Message);
                d.DistributeSENSORSTAT += (s, e) => m.Add(e.Message);
                d.DistributeAGMSTATE += (s, e) => m.Add(e.Message);
                d.DistributeCURRENTTIME += (s, e) => m.Add(e.Message);
                d.DistributeWAKEALARMSTAT += (s, e) => m.Add(e.Message);
                d.DistributeXFERREADY += (s, e) => m.Add(e.Message);
                d.DistributeXFERDONE += (s, e) => m.Add(e.Message);
                d.DistributeXFERERROR += (s, e) => m.Add(e.Message);
                d.DistributeFSERROR += (s, e) => m.Add(e.Message);
                d.DistributeFSDIRENTRY += (s, e) => m.Add(e.Message);
                d.DistributeFSDIRERROR += (s, e) => m.Add(e.Message);
                d.DistributeFLASHSTAT += (s, e) => m.Add(e.Message);
                d.DistributePING += (s, e) => m.Add(e.Message);
                // Twenty-five sentences, each sent with its checksum added. Handlers append in
                // arrival order, so the indexes in m follow this list minus any dropped sentence.
                foreach (string s in new[] {
                    "$AGM,IDENT,HM-0001,3.9.2.9,B*", "$AGM,DEFAULT,0,12.5*", "$AGM,POWERSTAT,1*", "$AGM,STATEBATTERY,15.8*",
                    "$AGM,STATEGPS,GPS Ready*", "$AGM,STATEGPSFIX,1,3,9,20240102030405,51.0447,-114.0719,0.9,2500,4000,1045000*",
                    "$AGM,STATERTCTIME,1,0,2,3,-1*", "$AGM,STATEINAND,4294967296,1024*", "$AGM,STATEMONITOR,1,7*",
                    "$AGM,STATEHFP,ERROR,No headset, sorry*", "$AGM,STREAMSTAT,AGMDATA,1*", "$AGM,SENSORSTAT,AGMAMR,1*",
                    "$AGM,AGMSTATE,TRIGGERING*", "$AGM,AGMSTATE,SLEEPING*", "$AGM,CURRENTTIME,20240102030423,20240102030405,-1*",
                    "$AGM,WAKEALARMSTAT,1,17,6,30,15*", "$AGM,WAKEALARMSTAT,0*", "$AGM,XFERREADY,/p.dat,2048*",
                    "$AGM,XFERDONE,NOTCOMPLETE,short*", "$AGM,XFERERROR,no file*", "$AGM,FSERROR,disk full*",
                    "$AGM,FSDIRENTRY,/data/p1.dat*", "$AGM,FSDIRERROR,bad path*", "$AGM,FLASHSTAT,0,bad image*", "$AGM,PING*" })
                    Send(p, s);

                Assert.Equal(24, m.Count); // the unknown AGMSTATE name is dropped
                IDENT ident = (IDENT)m[0];
                Assert.Equal(new[] { "HM-0001", "3.9.2.9", "B" }, new[] { ident.Name, ident.Version, ident.HWRev });
                // Sentence keeps the checksum that Send appended but not the CR LF.
                Assert.Equal("$AGM,IDENT,HM-0001,3.9.2.9,B*5D", ident.Sentence);
                DEFAULT dflt = (DEFAULT)m[1];
                // Parameter 0 maps to CUTOFFFREQ, while the value stays the raw string 12.5.
                Assert.Equal(PARAMETERS.CUTOFFFREQ, dflt.ParamType);
                Assert.Equal("12.5", dflt.ParamValue);
                Assert.True(((POWERSTAT)m[2]).IsOn);
                Assert.Equal(15.8, ((STATEBATTERY)m[3]).Volts);
                Assert.Equal("GPS Ready", ((STATEGPS)m[4]).State);
                // Field order: valid flag 1, quality 3, satellites 9, time, latitude, longitude,
                // HDOP 0.9, then 2500, 4000 and 1045000 as hAcc, vAcc and Height.
                STATEGPSFIX fix = (STATEGPSFIX)m[5];
                Assert.True(fix.FixValid);
                Assert.Equal(new[] { 3, 9, 2500, 4000, 1045000 }, new[] { fix.Quality, fix.NumSat, fix.hAcc, fix.vAcc, fix.Height });
                // 20240102030405 is read as year, month, day, hour, minute, second and marked as
                // UTC.
                Assert.Equal(new DateTime(2024, 1, 2, 3, 4, 5, DateTimeKind.Utc), fix.FixTime);
                Assert.Equal(DateTimeKind.Utc, fix.FixTime.Kind);
                Assert.Equal(new[] { 51.0447, -114.0719 }, new[] { fix.Lat, fix.Lon });
                Assert.Equal(0.9f, fix.HDOP);
                STATERTCTIME rtc = (STATERTCTIME)m[6];
                // The flags 1 and 0 read as true and false.
                Assert.Equal(new[] { true, false }, new[] { rtc.NoGPSSession, rtc.OnAlert });
                Assert.Equal(new[] { 2, 3, -1 }, new[] { rtc.PastFails, rtc.CurrentFails, rtc.SecondsSinceSync });
                // 4294967296 is 2^32, one past the largest uint, so the byte counts must hold
                // 64-bit values.
                Assert.Equal(new[] { 4294967296L, 1024L }, new[] { ((STATEINAND)m[7]).BytesTotal, ((STATEINAND)m[7]).BytesRemain });
                Assert.True(((STATEMONITOR)m[8]).IsMonitoring);
                Assert.Equal(7, ((STATEMONITOR)m[8]).NumPasses);
                // The error text keeps its comma, so the last field takes the rest of the
                // sentence.
                Assert.Equal(new[] { "ERROR", "No headset, sorry" }, new[] { ((STATEHFP)m[9]).State, ((STATEHFP)m[9]).Error });
                Assert.Equal("AGMDATA", ((STREAMSTAT)m[10]).StreamType);
                Assert.True(((STREAMSTAT)m[10]).IsOn);
                Assert.Equal("AGMAMR", ((SENSORSTAT)m[11]).SensorName);
                Assert.True(((SENSORSTAT)m[11]).IsTripped);
                Assert.Equal(AGMSTATE.AGMSTATEENUM.TRIGGERING, ((AGMSTATE)m[12]).State);
                // With SLEEPING dropped, CURRENTTIME is at index 13 although it is the fifteenth
                // sentence sent.
                CURRENTTIME time = (CURRENTTIME)m[13];
                // The first timestamp is the GPS time and the second the UTC time; these are
                // compared without a Kind.
                Assert.Equal(new DateTime(2024, 1, 2, 3, 4, 23), time.CurrentGPSTime);
                Assert.Equal(new DateTime(2024, 1, 2, 3, 4, 5), time.CurrentUTCTime);
                Assert.Equal(-1, time.AgeOfLastFix);
                WAKEALARMSTAT wake = (WAKEALARMSTAT)m[14];
                Assert.True(wake.AlarmSet);
                Assert.Equal(new[] { 17, 6, 30, 15 }, new[] { wake.AlarmDate, wake.AlarmHour, wake.AlarmMinute, wake.AlarmSecond });
                // A WAKEALARMSTAT carrying only 0 still parses, with AlarmSet false.
                Assert.False(((WAKEALARMSTAT)m[15]).AlarmSet);
                Assert.Equal("/p.dat", ((XFERREADY)m[16]).Filename);
                Assert.Equal(2048, ((XFERREADY)m[16]).Filesize);
                Assert.Equal(new[] { "NOTCOMPLETE", "short" }, new[] { ((XFERDONE)m[17]).Status, ((XFERDONE)m[17]).ErrorMessage });
                Assert.Equal("no file", ((XFERERROR)m[18]).Message);
                Assert.Equal("disk full", ((FSERROR)m[19]).ErrorMessage);
                Assert.Equal("/data/p1.dat", ((FSDIRENTRY)m[20]).Entry);
                Assert.Equal("bad path", ((FSDIRERROR)m[21]).Message);
                Assert.False(((FLASHSTAT)m[22]).Success);
                Assert.Equal("bad image", ((FLASHSTAT)m[22]).Message);
                // A sentence with no fields still produces a message.
                Assert.Equal("$AGM,PING*77", m[23].Sentence);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = old;
            }
        }
    }
}
