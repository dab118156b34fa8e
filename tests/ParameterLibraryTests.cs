/*
 * Checks the parameter library through fixed input and output pairs: error text, scaling by the Q
 * format in a unit, lookup and comparison of data types, parsing of control values, and a
 * register's round trip through BinaryFormatter. Each test builds its objects locally, so the
 * tests share no state and need no order.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using OzErrorsLib;
using OzParameterLib;
using Xunit;

namespace SeldaNia.Tests
{
    public class ParameterLibraryTests
    {
        [Fact]
        public void ErrorTextJoinsDescriptionAndDetail()
        {
            Assert.Equal("No Error.", new Errors().ToString());
            // The expected text has two spaces between the description and the detail.
            Assert.Equal("File does not exist:  a.s19", new Errors(OzErrors.FILE_MISSING, "a.s19").ToString());
            Assert.Equal("Protocol message is empty", new Errors(OzErrors.PROT_MSG_EMPTY).ToString());
            Assert.False(new Errors().ErrExists);
            Assert.True(new Errors(OzErrors.FILE_READ_EOS).ErrExists);
        }

        [Fact]
        public void ConfigValuesScaleByTheQFormatOfTheirUnits()
        {
            OzParamConfig gain = new OzParamConfig(0x8001) { Units = "Q8" };
            gain.NewValue = 1.5f;
            // Q8 scales by 2^8: 1.5 × 256 = 384, and 0x80 = 128 gives 128 / 256 = 0.5.
            Assert.Equal(384, gain.NewValue_Int);
            gain.NewValue_Int = 0x80;
            Assert.Equal(0.5f, gain.NewValue);

            OzParamConfig offset = new OzParamConfig(0x8002) { Units = "V", DataType = OzDataTypes.S16 };
            // Read as S16, the 16 bits of 0xFFFF are -1.
            offset.TargetValue_Int = 0xFFFF;
            Assert.Equal(-1f, offset.TargetValue);

            gain.MaxValue = 1.5f;
            gain.ShowHex = true;
            object[] row = gain.ToArray();
            Assert.Equal("0x80", row[4]);
            // The max of 1.5 goes through the same Q8 scaling (384, hex 0x180), and ShowHex
            // renders both integers as hex text.
            Assert.Equal("0x180", row[9]);
            Assert.Equal("U16", row[1]);
        }

        [Fact]
        public void DataTypesAreFoundByDescriptionAndCompareByTheirRules()
        {
            Assert.Equal(OzDataTypes.S32, OzTypes.GetDataType("S32"));
            Assert.Equal(OzDataTypes.U8, OzTypes.GetDataType("Fault Bit"));
            // The test expects the lowercase "s32" not to match S32 and to give U8, the same
            // result as "Fault Bit".
            Assert.Equal(OzDataTypes.U8, OzTypes.GetDataType("s32"));

            Assert.True(OzTypes.IsLessThan(OzDataTypes.S16, "-3", "2"));
            Assert.True(OzTypes.IsLessThan(OzDataTypes.U16, "-1", "5"));
            Assert.True(OzTypes.IsMoreThan(OzDataTypes.U16, "-1", "5"));
            Assert.False(OzTypes.IsMoreThan(OzDataTypes.F32, 1.5f, 2.5f));
            Assert.True(OzTypes.IsMoreThanEqual(OzDataTypes.S8, "4", "4"));
            Assert.True(OzTypes.IsLessThanEqual(OzDataTypes.U32, "4", "4"));
            Assert.False(OzTypes.IsLessThan(OzDataTypes.FLT, "1", "2"));
        }

        [Fact]
        public void ControlValueReadsAfterTildeAndSelectionIsClamped()
        {
            OzParamControl ctrl = new OzParamControl(1);
            ctrl.Value = "12";
            Assert.Equal("12", ctrl.Value);

            ctrl.Values = new System.Collections.Generic.List<string> { "Off~0", "On~1" };
            // With two entries, index 5 is clamped to the last, 1, and Value returns the text
            // after the tilde, "1"; below, -2 is clamped to 0.
            ctrl.SelectedIndex = 5;
            Assert.Equal(1, ctrl.SelectedIndex);
            Assert.Equal("1", ctrl.Value);
            ctrl.SelectedIndex = -2;
            Assert.Equal("0", ctrl.Value);
            // Assigning a whole entry, tilde included, selects that entry.
            ctrl.Value = "On~1";
            Assert.Equal(1, ctrl.SelectedIndex);
        }

        [Fact]
        public void RegisterSurvivesSerialization()
        {
            Register reg = new Register(Register.ModifierType.WRITE, 3, 0x8004, 70000, 2.5M, Register.DataSize.SIZE_32_BITS);
            BinaryFormatter formatter = new BinaryFormatter();
            using (MemoryStream stream = new MemoryStream())
            {
                formatter.Serialize(stream, reg);
                stream.Position = 0;
                Register copy = (Register)formatter.Deserialize(stream);
                // The expected text shows the address 0x8004 in decimal, 32772.
                Assert.Equal("3 32772 70000 32-Bit Register Size", copy.ToString());
                Assert.Equal(Register.ModifierType.WRITE, copy.AccessType);
                Assert.Equal(2.5M, copy.Scaling);
            }
        }
    }
}
