/*
 * Builds each NMEAToolkit command and checks its full sentence text, including the checksum after
 * the star and the trailing CR LF. The thread culture is set to de-DE, so any culture-dependent
 * number formatting would show up as a decimal comma. The culture is restored in finally so later
 * tests on the same thread are unaffected.
 */
using System;
using System.Globalization;
using System.Threading;
using NMEAToolkit;
using NMEAToolkit.Commands;
using Xunit;

namespace ArmadilloWizard.Tests.EvtaTec
{
    public class NMEACommandTests
    {
        /// <summary>
        /// Maps a theory case name to a command built with fixed arguments; an unknown name throws,
        /// so a typo in InlineData fails loudly.
        /// </summary>
        static NMEACommand Make(string name)
        {
            switch (name)
            {
                case "GetParam": return new GetParam(PARAMETERS.AGMNAME);
                case "GetState": return new GetState(GetState.STATES.GPSFIX);
                // The enum value is written as AGMDATA and false as 0.
                case "SetStream": return new SetStream(SetStream.STREAM_TYPE.STREAM_AGM_DATA, false);
                case "AMRDATA": return new AMRDATA(1, 2, 3, 4, -5, 6, -7);
                case "GETCURRENTTIME": return new GETCURRENTTIME();
                case "CLEARWAKEALARM": return new CLEARWAKEALARM();
                // Only the day, hour, minute and second go into the sentence: 17,6,30,15.
                case "SETWAKEALARM": return new SETWAKEALARM(new DateTime(2030, 5, 17, 6, 30, 15));
                case "SHUTDOWN": return new SHUTDOWN();
                case "SETNONGPSSESSION": return new SETNONGPSSESSION();
                case "HFPCONNECT": return new HFPCONNECT();
                // braces in user text and a decimal comma culture must not change the sentence
                case "SetDefault": return new SetDefault(PARAMETERS.JOBNAME, "J{1}");
                case "PowerCtrl": return new PowerCtrl("GPS{0}", true);
                // 1.5f must appear as 1.5 even under de-DE, where default float text would be 1,5.
                case "OpenDataRead": return new OpenDataRead("p{0}.dat", 1.5f);
            }
            throw new ArgumentException(name);
        }

        [Theory]
        [InlineData("GetParam", "$AGMCOMM,GETPARAM,AGMNAME*12")]
        [InlineData("GetState", "$AGMCOMM,GETSTATE,GPSFIX*55")]
        [InlineData("SetStream", "$AGMCOMM,SETSTREAM,AGMDATA,0*5E")]
        [InlineData("AMRDATA", "$AGMCOMM,AMRDATA,1,2,3,4,-5,6,-7*39")]
        [InlineData("GETCURRENTTIME", "$AGMCOMM,GETCURRENTTIME*61")]
        [InlineData("CLEARWAKEALARM", "$AGMCOMM,CLEARWAKEALARM*79")]
        [InlineData("SETWAKEALARM", "$AGMCOMM,SETWAKEALARM,17,6,30,15*55")]
        [InlineData("SHUTDOWN", "$AGMCOMM,SHUTDOWN*63")]
        [InlineData("SETNONGPSSESSION", "$AGMCOMM,SETNONGPSSESSION*7C")]
        [InlineData("HFPCONNECT", "$AGMCOMM,HFPCONNECT*6B")]
        [InlineData("SetDefault", "$AGMCOMM,SETDEFAULT,JOBNAME,J{1}*5F")]
        [InlineData("PowerCtrl", "$AGMCOMM,POWERCTRL,GPS{0},1*7E")]
        [InlineData("OpenDataRead", "$AGMCOMM,OPENDATAREAD,p{0}.dat,1.5*4E")]
        public void SentenceCarriesChecksumAndCrLf(string command, string expected)
        {
            CultureInfo old = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Assert.Equal(expected + "\r\n", Make(command).Sentence);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = old;
            }
        }
    }
}
