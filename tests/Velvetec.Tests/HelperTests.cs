using Velvetec.Helpers;
using Xunit;

namespace Velvetec.Tests
{
    public class HelperTests
    {
        // The online exam sends its time taken as hh:mm:ss and reads a saved time back in seconds.
        [Fact]
        public void TimeTakenRoundTripsThroughTheExamClock()
        {
            Assert.Equal("01:05:09", Utility.setHourMinDisplayWithoutSpace(3909));
            Assert.Equal(3909, Utility.getSecondsfromTimespan("01:05:09"));
        }
    }
}
