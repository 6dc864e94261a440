// Stands in for the WITCommunication library's device model (no registry serves that library).
using System.Collections.Generic;
using WITCommunication.Base;
using WITCommunication.Component;
using WITCommunication.Config;
using WITCommunication.Enum;

namespace WITCommunication.Service.Device
{
    public class BaseDeviceModel
    {
        public WITCoreConnect coreConnect;
        public ConnectConfig coreConnectConfig;
        public bool isOpen;

        public BaseDeviceModel(ProtocolType protocolType, string name, List<AsciiKeyPattern> keyPatterns)
        {
        }

        /// <summary>
        /// Opens coreConnect with coreConnectConfig; throws when it can't.
        /// </summary>
        public void OpenDevice()
        {
            coreConnect.Open(coreConnectConfig);
            isOpen = true;
        }

        /// <summary>
        /// Safe when nothing is open.
        /// </summary>
        public void CloseDevice()
        {
            isOpen = false;
            coreConnect?.Close();
        }
    }
}
