using DiagramDesigner;
using Xunit;

namespace ZenviNix.Tests
{
    public class SerialNumberTests
    {
        [Fact]
        public void NumberCountsOnFromItsSeed()
        {
            DynamicSerialNumberModel serial = new DynamicSerialNumberModel { StartAtSeed = 100 };

            Assert.Equal("100", serial.GetContentGenerated(0));
            Assert.Equal("103", serial.GetContentGenerated(3));
        }

        [Fact]
        public void NextPrintStartsAfterTheLabelsUsed()
        {
            // A print that used indexes 0 to 4 adds 5, as PrintEngine.UpdateLastPrintIndexNumber
            // does; the next copy's seed is the value at that number
            // (PrintEngine.SetCopyObjectStartSeedSerialNumber).
            DynamicSerialNumberModel original = new DynamicSerialNumberModel { StartAtSeed = 100, LastValueAsNextPrint = true };
            int lastPrintIndex = 4;
            original.LastValueAsNextPrintNumber += ++lastPrintIndex;

            DynamicSerialNumberModel copy = new DynamicSerialNumberModel { StartAtSeed = 100 };
            copy.StartAtSeed = int.Parse(original.GetContentGenerated(original.LastValueAsNextPrintNumber));

            Assert.Equal("105", copy.GetContentGenerated(0));
            Assert.Equal("107", copy.GetContentGenerated(2));
        }

        [Fact]
        public void LettersCarryFromZToAA()
        {
            Assert.Equal("AA", new DynamicSerialAlphaModel { StartAtSeed = "Z" }.GetContentGenerated(1L));
            Assert.Equal("BA", new DynamicSerialAlphaModel { StartAtSeed = "AY" }.GetContentGenerated(2L));
            Assert.Equal("ab", new DynamicSerialAlphaModel { StartAtSeed = "z" }.GetContentGenerated(2L));
        }

        [Fact]
        public void UnusableAlphaSeedGivesEmptyString()
        {
            Assert.Equal(string.Empty, new DynamicSerialAlphaModel { StartAtSeed = "A1" }.GetContentGenerated(1L));
            Assert.Equal(string.Empty, new DynamicSerialAlphaModel { StartAtSeed = "" }.GetContentGenerated(1L));
        }
    }
}
