/*
 * The tests drive static helpers with tables of inputs and expected results: port-name sorting,
 * version comparison, base-type walking against open generics, and an encrypt/decrypt round trip.
 * None of them share state.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using GarlaRo;
using GarlaRo.Themes.Renderers;
using Xunit;

namespace ArmadilloWizard.Tests.GarlaRo
{
    public class UtilTests
    {
        /// <summary>
        /// Ports sort by their trailing number, so COM10 follows COM2 where plain string order
        /// would put it first. The array is passed by ref, and the test reads whatever the variable
        /// holds afterwards.
        /// </summary>
        [Theory]
        [InlineData(new[] { "COM10", "COM2", "COM1", "COM2" }, new[] { "COM1", "COM2", "COM2", "COM10" })]
        [InlineData(new[] { "/dev/ttyUSB10", "/dev/ttyS1", "/dev/ttyUSB9" }, new[] { "/dev/ttyS1", "/dev/ttyUSB9", "/dev/ttyUSB10" })]
        public void SortComPortsOrdersByNumberAndKeepsDuplicatesAdjacent(string[] ports, string[] expected)
        {
            HM_Util.SortComPorts(ref ports);
            Assert.Equal(expected, ports);
        }

        /// <summary>
        /// Components compare as numbers, so 3.10 beats 3.9.2.9. A missing component counts as
        /// equal to 0, so 3.9.2 is not newer than 3.9.2.0. An empty or non-numeric version returns
        /// false instead of throwing.
        /// </summary>
        [Theory]
        [InlineData("3.9.3.0", "3.9.2.9", true)]
        [InlineData("3.10", "3.9.2.9", true)]
        [InlineData("3.9.2.9", "3.9.2.9", false)]
        [InlineData("3.9.2", "3.9.2.0", false)]
        [InlineData("3.9.2.8", "3.9.2.9", false)]
        [InlineData("", "3.9.2.9", false)]
        [InlineData("v3.x", "3.9.2.9", false)]
        public void IsVersionNewerThanIsStrictAndRefusesJunk(string version, string reference, bool newer)
        {
            Assert.Equal(newer, HM_Util.IsVersionNewerThan(version, reference));
        }

        /// <summary>
        /// The walk starts at toCheck itself and goes up through its base types. An open generic
        /// such as List&lt;&gt; matches a constructed one such as List&lt;int&gt;.
        /// </summary>
        [Theory]
        [InlineData(typeof(Form), typeof(Form), true)]
        [InlineData(typeof(Label), typeof(LinkLabel), true)]
        [InlineData(typeof(LinkLabel), typeof(Label), false)]
        [InlineData(typeof(TextBox), typeof(Label), false)]
        [InlineData(typeof(List<>), typeof(List<int>), true)]
        [InlineData(typeof(global::GarlaRo.Themes.ListBoxRenderItem), typeof(ProgressListBoxRenderItem), true)]
        public void IsSubclassOfRawGenericWalksBaseTypes(Type generic, Type toCheck, bool expected)
        {
            Assert.Equal(expected, HM_Util.IsSubclassOfRawGeneric(generic, toCheck));
        }

        [Fact]
        public void EncryptGivesOneLineOfBase64ThatDecryptsBack()
        {
            string plain = "3\r\nHM-0001,2030-01-01, ünïcode";
            // Only the pass phrase differs between the two encryptions. All other arguments must
            // match exactly for Decrypt to return the plain text.
            string cipher = HM_Encrypt.Encrypt(plain, "pass phrase", "salt value", "SHA1", 3, "0123456789ABCDEF", 256);

            Assert.DoesNotContain("\n", cipher);
            // FromBase64String throws FormatException on anything that is not valid Base64, so
            // this call is the check.
            Convert.FromBase64String(cipher);
            Assert.NotEqual(cipher, HM_Encrypt.Encrypt(plain, "other phrase", "salt value", "SHA1", 3, "0123456789ABCDEF", 256));
            Assert.Equal(plain, HM_Encrypt.Decrypt(cipher, "pass phrase", "salt value", "SHA1", 3, "0123456789ABCDEF", 256));
        }
    }
}
