/*
 * Checks that AutoResponseModel.ToModbus returns the two CRC bytes of a Modbus request, low byte
 * first.
 */
using IXTANEX.Models;
using Xunit;

namespace IXTANEX.Tests
{
    public class AutoResponseTests
    {
        [Fact]
        public void ModbusCrc16IsLowByteFirst()
        {
            Assert.Equal(new byte[] { 0x84, 0x0A }, AutoResponseModel.ToModbus(new byte[] { 0x01, 0x03, 0x00, 0x00, 0x00, 0x01 }));
        }
    }
}
