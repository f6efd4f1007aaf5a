/*
 * Sends messages through a modem on a serial port by calling native functions in sms.dll, which
 * the wrappers treat as successful only when they return 1. DuanXinLianJie turns a port name and
 * baud rate into numbers and connects. On success it records both as strings in the shared base
 * settings and sets IsReady. DuanXinFaSong sends straight away when IsReady is set; otherwise it
 * reconnects once from the recorded settings and then sends. The outcome is reported by placing
 * the phone number in either the success or the failure out string.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace WFADuanXinMoKuai
{
   /// <summary>
   /// GSM 手机卡发送短信
   /// </summary>
    public class GsmSend : DuanXinModal
    {

        [DllImport("sms.dll")]
        [STAThread]
        public static extern UInt32 Sms_Connection(String CopyRight, UInt32 Com_Port, UInt32 Com_BaudRate, out String Mobile_Type, out String CopyRightToCOM);

        [DllImport("sms.dll")]
        public static extern UInt32 Sms_Disconnection();

        [DllImport("sms.dll")]
        public static extern UInt32 Sms_Send(String Sms_TelNum, String Sms_Text);

        [DllImport("sms.dll")]
        public static extern UInt32 Sms_Receive(String Sms_Type, out String Sms_Text);

        [DllImport("sms.dll")]
        public static extern UInt32 Sms_Delete(String Sms_Index);


        [DllImport("sms.dll")]
        public static extern UInt32 Sms_AutoFlag();


        [DllImport("sms.dll")]
        public static extern UInt32 Sms_NewFlag();

        public String ServiceSmsstr = "";
        public GsmSend()
        {
            Remark = "手机卡-短信猫";
        }

     





        /// <summary>
        /// 连接短信猫，返回来bool类型
        /// </summary>
        /// <param name="SerialPort">短信猫端口号</param>
        /// <param name="BaudRate">短信猫波特率</param>
        /// <returns></returns>
        public bool Sms_Link(uint SerialPort, uint BaudRate)
        {
            string Mobile_Type;
            string CopyRightToCOM;
          
            string CopyRight = "//上海迅赛信息技术有限公司,网址www.xunsai.com//";
            if (Sms_Connection(CopyRight, SerialPort, BaudRate, out Mobile_Type, out CopyRightToCOM) == 1)
	        {
                return true;
            }
           else
                return false;
           
           
            
        }


        /// <summary>
        /// 发送短信
        /// </summary>
        /// <param name="Phone"></param>
        /// <param name="content"></param>
        /// <returns></returns>
        public bool Sms_SendNote(string Phone, string content)
        {
           
            // A dialog is shown on success only; a failed send is silent here and is seen by
            // callers only through the false result.
            if (Sms_Send(Phone, content) == 1)
            {
                MessageBox.Show("短信发送成功！");
                return true;
            }
            else
            { 
                return false;
            }

        }

        /// <summary>
        /// 接收短信
        /// </summary>
        /// <param name="ReceiveType">接收方式</param>
        /// <param name="content">接收值</param>
        /// <returns></returns>
        public bool Sms_ReceiveNote(string ReceiveType,out string content)
        {
            // Each successful receive overwrites ServiceSmsstr with the received text.
            if (Sms_Receive(ReceiveType,out content) == 1)
            {
                ServiceSmsstr = content;
                return true;
            }
            else
            { 
                return false;
            }

        }
        /// <summary>
        /// 删除短信
        /// </summary>
        /// <param name="Num">短信编号</param>
        /// <returns></returns>
        public bool Sms_DeleteNote(string Num)
        {
            if (Sms_Delete(Num) == 1)
            {
                return true;
            }
            else
            {
                return false;
            }

        }


        public override bool DuanXinLianJie(object SerialPort, object BaudRate)
        {
           // Remove(0,3) drops the first three characters, so "COM3" gives port 3. A name shorter
           // than three characters makes Remove throw, and a non-numeric remainder makes
           // uint.Parse throw, for example "COM", which leaves an empty string.
           uint ComPort=uint.Parse(SerialPort.ToString().Remove(0,3));
           uint ComBaudRate =uint.Parse(BaudRate.ToString());
           if (Sms_Link(ComPort, ComBaudRate))
           {
               DuanXinModal.IsReady = true;
               // Settings are recorded only after a successful connect, so a failed attempt keeps
               // the previously recorded ones for later reconnects.
               DuanXinModal.UserNameOrCom1 = SerialPort.ToString();
               DuanXinModal.PwdOrBTL = BaudRate.ToString();
           }
           else
           {
               DuanXinModal.IsReady = false;
           }

           return DuanXinModal.IsReady;


        }

        public override void DuanXinFaSong(string SendPhone, string SendMes, out string fail, out string sucess)
        {

            if (DuanXinModal.IsReady)
            {
                if (this.Sms_SendNote(SendPhone, SendMes))
                {
                    sucess = SendPhone;
                    fail = "";

                }
                else
                {
                    fail = SendPhone;
                    sucess = "";
                }

                return;
            }
            else
            {
                // An empty recorded setting leaves nothing to reconnect with, so the user is told
                // to connect and both out strings come back empty.
                if (!string.IsNullOrEmpty(DuanXinModal.UserNameOrCom1))
                {
                   DuanXinModal.IsReady=this.DuanXinLianJie(DuanXinModal.UserNameOrCom1, DuanXinModal.PwdOrBTL);
                   if (DuanXinModal.IsReady)
                   {
                       if (this.Sms_SendNote(SendPhone, SendMes))
                       {
                           sucess = SendPhone;
                           fail = "";

                       }
                       else
                       {
                           fail = SendPhone;
                           sucess = "";
                       }
                   }
                   else
                   {
                       // Both out strings empty means no send was attempted, unlike a failed send,
                       // which puts the number in fail.
                       MessageBox.Show("请先进行连接！");
                       fail = "";
                       sucess = "";
                   
                   }
                }
                else
                {
                    MessageBox.Show("请先进行连接！");
                    fail = "";
                    sucess = "";
                    return;

                }
            
            
            }
            
        }
    }
}
