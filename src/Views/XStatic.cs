using System.Collections.Generic;

namespace IXTANEX.Views
{
    public static class XStatic
    {
        /// <summary>
        /// The verify choices of an auto-reply rule: [0] appends a Modbus CRC16, the last adds
        /// nothing.
        /// </summary>
        public static List<string> RecevieVerifyList { get; } = new List<string> { "ModbusCRC16", "无" };
    }
}
