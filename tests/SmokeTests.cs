namespace SOLRELIO.Tests
{
    using Xunit;
    public class SmokeTests
    {
        [Fact]
        public void Runs()
        {
            Assert.Equal("Bit", SOLRELIO.Util.DPIDataType.Bit);
        }
    }
}
