/*
 * Holds the auto-response rules bound to the window. It loads them from a chosen JSON file,
 * exports a one-rule sample template and opens it, and seeds a default rule. Property setters
 * raise change notifications through the base class so the view refreshes. Rules are read with
 * JavaScriptSerializer, but the template is written with Json.NET. ToModbus is a standalone CRC
 * helper that touches no instance state.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Web.Script.Serialization;
using System.Windows;
using System.Windows.Shell;
using Newtonsoft.Json;
using WITCommunication.Utils;
using IXTANEX.ViewModels;
using IXTANEX.Views;

namespace IXTANEX.Models
{
    public class AutoResponseModel : MainWindowBase
    {

        private bool _AutoResponseEnable;

        public bool AutoResponseEnable
        {
            get { return _AutoResponseEnable; }
            set
            {
                // Raises the notification only when the value really changes.
                if (_AutoResponseEnable != value)
                {
                    _AutoResponseEnable = value;
                    RaisePropertyChanged("AutoResponseEnable");
                }
            }
        }
        private string _ChooseFile;


        /// <summary>
        /// Clear and Add keep this same collection, so bindings stay attached. Assigning Items
        /// swaps the collection and notifies.
        /// </summary>
        public ObservableCollection<AViewItem> _Items = new ObservableCollection<AViewItem>();
        public ObservableCollection<AViewItem> Items
        {
            get
            {
                return _Items;
            }
            set
            {
                _Items = value;
                RaisePropertyChanged("Items");
            }
        }

        public string ChooseFile
        {
            get { return _ChooseFile; }
            set { _ChooseFile = value;RaisePropertyChanged("ChooseFile"); }
        }

        public readonly JavaScriptSerializer javaScriptSerializer = new JavaScriptSerializer();

        /// <summary>
        /// Renumbers items from 0 in file order and ignores any No in the file, so the third entry
        /// gets No 2. A JSON null clears the list and still returns true. A missing file shows a
        /// message and returns false.
        /// </summary>
        public bool LoadJsonFile()
        {
            if (File.Exists(ChooseFile))
            {
                string text = File.ReadAllText(ChooseFile);

                AViewItem[] viewItems = javaScriptSerializer.Deserialize<AViewItem[]>(text);

                Items.Clear();
                if (viewItems!=null)
                {
                    for(int i = 0; i < viewItems.Length; i++)
                    {
                        viewItems[i].No = i;
                        Items.Add(viewItems[i]);
                    }
                }
                return true;
            }
            else
            {
                MessageBox.Show(GetLanguage("json配置文件找不到"));
                return false;
            }
        }
        /// <summary>
        /// 导出模板
        /// </summary>
        public void ExpoertTemplate()
        {
            AViewItem[] viewItems = new AViewItem[] { new AViewItem() };
            AViewItem item = viewItems[0];
            item.No = 1;
            item.Recevie = "AT+INIT";
            item.HexRecevie = true;
            item.Send = "AT+INIT2";
            item.Delay = 1000;
            item.HexSend = true;
            item.AppendCrLf = true;
            item.RecevieVerify = XStatic.RecevieVerifyList[0];
            item.explain = "No是序号可以不用填，Recevie是接收的数据，HexRecevie是16进制接收，Send是发送的数据，Delay是发送延时单位ms，HexSend是发送16进制，AppendCrLf是添加回车换行，RecevieVerify是添加校验可以不填，或者填" + XStatic.RecevieVerifyList[0];

            string json = JsonConvert.SerializeObject(viewItems, Formatting.Indented);
            
            // Seconds since the Unix epoch, fraction included, prefix the file name so each export
            // gets its own file in TempDir.
            TimeSpan realTime = (DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0));
            string templatePath = TempDir + "/" + realTime.TotalSeconds + "template.json";


            File.Create(templatePath).Close();
            File.WriteAllText(templatePath, json);
            

            // Opens the written template with the program associated with .json files.
            System.Diagnostics.Process.Start(templatePath);
        }


        /// <summary>
        /// Modbus CRC16 校验
        /// </summary>
        public static byte[] ToModbus(byte[] byteData)
        {
            // Computes CRC-16/Modbus: start at 0xFFFF and use the reflected polynomial 0xA001.
            // Empty input leaves 0xFFFF, giving {0xFF, 0xFF}. The ASCII digits 123456789 give
            // 0x4B37, returned as {0x37, 0x4B}.
            byte[] reData = new byte[2];
            //step1：装载一个16位寄存器，所有十六进制位为1，称CRC存储器。
            ushort CRC = 0xffff;
            for (int i = 0; i < byteData.Length; i++)//byteCmd为要进行CRC校验的16进制报文
            {
                CRC = (ushort)(CRC ^ byteData[i]);
                for (int j = 0; j < 8; j++)
                {
                    //step3:把存储器中的数据右移一位（朝低位），高位补0，低位移出
                    if ((CRC & 0x01) == 1)
                    {
                        //step4：如果移出位为1，CRC存储器中的值与0xA001进行异或；否则则返回step3
                        CRC >>= 1;
                        CRC = (ushort)(CRC ^ 0XA001);
                    }
                    else
                    {
                        CRC >>= 1;
                    }
                }
            }

            // The low byte goes first, the order in which Modbus frames carry the CRC.
            reData[1] = (byte)((CRC & 0xff00) >> 8); //高位置后
            reData[0] = (byte)(CRC & 0x00ff); //低位置前
            return reData;
        }

        public void AutoResponseContext()
        {
            // Writes the backing field, so no change notification fires. The default rule is
            // appended without clearing the list and uses the last verification option.
            _AutoResponseEnable = false;
            AViewItem item = new AViewItem();
            item.No = 1;
            item.Recevie = "HELLO";
            item.HexRecevie = false;
            item.Send = "WORLD";
            item.Delay = 1000;
            item.HexSend = false;
            item.AppendCrLf = true;
            item.RecevieVerify = XStatic.RecevieVerifyList[XStatic.RecevieVerifyList.Count - 1];
            _Items.Add(item);
        }
    }
}
