/*
 * Tests AxLog and the string helpers SplitLast, ToXpath and JsonNodeField.
 */
using Xunit;

namespace Obsalin.Tests
{
    public class FrameworkTests
    {
        [Fact]
        public void LogKeepsLinesAndClearsThem()
        {
            // AxLog is built through Ui.Run.
            var log = Ui.Run(() => new AxLog());
            log.AddData("tool", "first", "Info", false);
            log.AddData("tool", "second", "Error", true);
            // Lines are kept in the order they were added, whatever the last argument is.
            Assert.Equal(new[] { "first", "second" }, log.Datas.ConvertAll(x => x.Message));
            Assert.Equal("Error", log.Datas[1].Category);
            log.ClearData();
            Assert.Empty(log.Datas);
        }

        [Fact]
        public void SplitLastGivesThePartAfterTheLastSeparator()
        {
            Assert.Equal("2001", "auto-sfax-2001".SplitLast("-"));
            // A string without the separator comes back whole.
            Assert.Equal("no separator", "no separator".SplitLast("-"));
        }

        [Fact]
        public void ToXpathFindsTheElementShowingTheText()
        {
            Assert.Equal("//*[text()=\"Cars\"]", "Cars".ToXpath());
        }

        [Fact]
        public void JsonNodeFieldReadsAFieldOrNothing()
        {
            Assert.Equal("42", "{\"id\":42,\"name\":\"x\"}".JsonNodeField("id"));
            Assert.Equal("", "{\"id\":42}".JsonNodeField("owner"));
            // A missing field and text that isn't JSON both give "" rather than throwing.
            Assert.Equal("", "not json".JsonNodeField("id"));
        }
    }
}
