using System.IO;
using DiagramDesigner;
using Xunit;

namespace ZenviNix.Tests
{
    public class ContentModelTests
    {
        [Fact]
        public void ListGivesOneLineALabelAndNothingPastItsEnd()
        {
            string fileName = Path.GetTempFileName();
            try
            {
                File.WriteAllLines(fileName, new[] { "red", "green", "blue" });
                DynamicUserDefinedListModel list = new DynamicUserDefinedListModel { ListFileName = fileName };
                list.LoadList(list.ListFileName);

                Assert.Equal("green", list.GetContentGenerated(1));
                Assert.Equal(string.Empty, list.GetContentGenerated(3));
            }
            finally
            {
                File.Delete(fileName);
            }
        }

        [Fact]
        public void FormattingStringTakesTheValue()
        {
            DataFormattingModel formatting = new DataFormattingModel { FormattingString = "LOT-{0}/A" };

            Assert.True(formatting.HasFormattingString);
            Assert.Equal("LOT-42/A", formatting.GetFormattedString("42"));
        }

        [Fact]
        public void NoFormattingStringLeavesTheValue()
        {
            DataFormattingModel formatting = new DataFormattingModel();

            Assert.False(formatting.HasFormattingString);
            Assert.Equal("42", formatting.GetFormattedString("42"));
        }
    }
}
