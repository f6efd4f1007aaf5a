/*
 * Sends messages through a network gateway by calling native functions in MDP.dll; most of these
 * count as successful when they return 0. The connection handle, the IsOnline flag and the last
 * send result (Goodider) are static, so every instance shares one connection. LoginServer closes
 * any earlier handle, opens a new one, sets its timeout and logs in. The SenMessage overloads and
 * GetFailList then pass that handle to SkMultiSend and show its status code in dialogs.
 * DuanXinLianJie logs in to a fixed host and port and reads the balance; DuanXinFaSong sends and,
 * on failure, logs in again once and resends.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace WFADuanXinMoKuai
{
    /// <summary>
    /// MDP短信类
    /// </summary>
    public class MDPsend : DuanXinModal
    {

        
        //SDK返回的服务器连接句柄
        public static  int MDPHandle;
        //返回的状态码

        public static int return1;

        //连接是否在线
        public static bool IsOnline;

        [DllImport("MDP.dll")]
        public static extern int SkOpen(string AHost, int APort);

        [DllImport("MDP.dll")]
        public static extern int SkProxyOpen(string AHost, int APort,
         int AProxyMode, string AProxyHost, int AProxyPort, 
         string AProxyUser, string AProxyPass);

        [DllImport("MDP.dll")]
        public static extern int SkClose(int AServerHandle);

        [DllImport("MDP.dll")]
        public static extern int SkLogin(int AServerHandle, string AUser, string APass);

        [DllImport("MDP.dll")]
        public static extern int SkKeepAlive(int AServerHandle);
        [DllImport("MDP.dll")]
        public static extern int SkLogout(int AServerHandle);
        
        /// <summary>
        /// The caller supplies both byte arrays, and the call writes the success and failure number
        /// lists into them. The wrappers below decode each list as GB2312 text and trim the
        /// trailing '\0' padding.
        /// </summary>
        [DllImport("MDP.dll")]
        public static extern int SkMultiSend(int AServerHandle, int AContentType,
         string ATime, string AExNo, string AMobileList, string AMsg,
         byte[] ASuccessList, byte[] AFailureList,
         out int ASuccBufSize, out int AFailBufSize);


        [DllImport("MDP.dll")]
        public static extern int SkReceive(int AServerHandle, string AMsgID, byte[] AMsgStr, out int AMsgSize);


        [DllImport("MDP.dll")]
        public static extern int SkModifyPwd(int AServerHandle, string ANewPwd);


        [DllImport("MDP.dll")]
        public static extern int SkCheckContent(int AServerHandle, string AMsg);

        [DllImport("MDP.dll")]
        public static extern int SkQueryAccu(int AServerHandle, out int AFreePointsr);
        [DllImport("MDP.dll")]
        public static extern int SkSwapUserInfo(int AServerHandle, byte[] AUserInfo, out int AUserInfoSize);
        [DllImport("MDP.dll")]
        public static extern int SkQueryServerState(int AServerHandle, out int AServerState);
        [DllImport("MDP.dll")]
        public static extern int SkSetTimeout(int AServerHandle, UInt32 ATimeout);
        public MDPsend()
        {
            Remark = "网关发送";
        }


       /// <summary>
       /// 连接并登录短信网关
       /// </summary>
       /// <param name="strserver">服务器地址</param>
       /// <param name="strport">端口</param>
       /// <param name="struser">账号</param>
       /// <param name="strpwd">密码</param>
       /// <returns>登录成功返回true</returns>
        public bool LoginServer(string strserver, string strport, string struser, string strpwd)
         {
             // int.Parse throws on a non-numeric port before anything is opened. A zero handle is
             // treated as failure and returns false with no dialog. A connection left open by an
             // earlier login is closed first.
             CloseSk();
             MDPHandle=SkOpen(strserver, int.Parse(strport));
             // This local hides the static return1, which a login leaves untouched.
             int return1 = 0;
             if (MDPHandle != 0)
             {
                 SkSetTimeout(MDPHandle, 5000);
                
                   return1 = SkLogin(MDPHandle,struser ,strpwd ); 
                     // SkLogin returns 0 on success, and only then is IsOnline set. A failed login
                     // leaves IsOnline as it was and keeps the newly opened handle in MDPHandle.
                     if (return1 == 0)
                     {
                         IsOnline = true;
                         return true;
                     }
                 else
                     {
                         // Codes 7010, 7011, 7012, 7032 and 10060 each get a specific dialog; any
                         // other nonzero code returns false with no message.
                         switch (return1)
                         {
                             case 7010 : MessageBox.Show("账号有误 请核实！", "信息提示"); break;
                             case 7011 : MessageBox.Show("密码有误 请核实！", "信息提示"); break;
                             case 7012 : MessageBox.Show("账号无效 请核实！", "信息提示"); break;
                             case 7032 : MessageBox.Show("账号已停用 请核实！", "信息提示");break;
                             case 10060: MessageBox.Show("连接失败 请核实！", "信息提示"); break;
                         }
                          return false;
                     }
                  
                 }
            else
                 return false;
        }
        /// <summary>
        /// 返回的是一个字符串，里面是发送失败的手机号码
        /// </summary>
        /// <param name="ContentType"></param>
        /// <param name="SendTime"></param>
        /// <param name="SendPhone"></param>
        /// <param name="SendMes"></param>
        /// <returns></returns>
         public   string GetFailList(int ContentType, string SendTime, string SendPhone, string SendMes)
         {
             // Each list buffer is a fixed 1024 bytes. The sizes written back by the call are not
             // read; the unused '\0' bytes after a list are trimmed off.
             Int32 SucListSize = 1024;
             Int32 FailListSize = 1024;
             int return1 = -1;
             byte[] SuccList = new byte[1024];
             byte[] FailList = new byte[1024];
             try
             {
                 // Sends with an empty extension number; only the failure list is returned, and
                 // the success list is dropped.
                 return1 = SkMultiSend(MDPHandle, ContentType, SendTime, "", SendPhone, SendMes, SuccList, FailList, out SucListSize, out FailListSize);

             }
             catch (Exception e)
             {
                 MessageBox.Show(e.Message);
             }
             // If SkMultiSend threw, return1 keeps its starting -1, so the exception dialog is
             // followed by a failure dialog showing -1.
             if (return1 == 0)
             {
                 MessageBox.Show("短信发送成功!" + "返回状态码是：" + return1 + "!");
             }
             else
             {
                 MessageBox.Show("短信发送失败!" + "返回状态码是：" + return1 + "!");
             }


             return System.Text.Encoding.GetEncoding("gb2312").GetString(FailList).TrimEnd('\0');

         }
        /// <summary>
        /// 发送带有扩展号的短信 
        /// </summary>
        /// <param name="ContentType"></param>
        /// <param name="SendTime"></param>
        /// <param name="ExNum"></param>
        /// <param name="SendPhone"></param>
        /// <param name="SendMes"></param>
         public   void SenMessage(int ContentType, string SendTime,string ExNum, string SendPhone, string SendMes)
        {
            Int32 SucListSize = 1024;
            Int32 FailListSize = 1024;
            int return1 = -1;
            byte[] SuccList = new byte[1024];
            byte[] FailList = new byte[1024]; 
            try
            {
                // Differs from the other sends only in passing ExNum as the extension number; the
                // filled lists are discarded.
                return1 = SkMultiSend(MDPHandle, ContentType, SendTime, ExNum, SendPhone, SendMes, SuccList, FailList, out SucListSize, out FailListSize);

            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
            if (return1 == 0)
            {
                MessageBox.Show("短信发送成功!" +"返回状态码是：" + return1 + "!");
            }
            else
            {
                MessageBox.Show("短信发送失败!" + "返回状态码是：" + return1 + "!");
            }
          
        
        }
         /// <summary>
         /// 发送不带有扩展号的短信 
         /// </summary>
         /// <param name="ContentType"></param>
         /// <param name="SendTime"></param>
         /// <param name="SendPhone"></param>
         /// <param name="SendMes"></param>
         public void SenMessage(int ContentType, string SendTime, string SendPhone, string SendMes)
         {
             Int32 SucListSize = 1024;
             Int32 FailListSize = 1024;
             int return1 = -1;
             byte[] SuccList = new byte[1024];
             byte[] FailList = new byte[1024];
             try
             {
                 return1 = SkMultiSend(MDPHandle, ContentType, SendTime, "", SendPhone, SendMes, SuccList, FailList, out SucListSize, out FailListSize);

             }
             catch (Exception e)
             {
                 MessageBox.Show(e.Message);
             }
             // 0 is success. On failure only the six listed codes get a dialog; any other code,
             // including the -1 left when the call threw, shows nothing more.
             if (return1 == 0)
             {
                 MessageBox.Show("短信发送成功!", "信息提示");
             }
             else
             {
                 switch (return1)
                 {
                     case 7035 : MessageBox.Show("短信内容无效！", "信息提示"); break;
                     case 7031 : MessageBox.Show("接收号码无效！", "信息提示");break;
                     case 7061: MessageBox.Show("部分号码群发被拒绝！", "信息提示");break;
                     case 7060 : MessageBox.Show("群发短信被拒绝！", "信息提示");break;
                     case -2: MessageBox.Show("传递的号码为空或者是传递的发送内容为空！", "信息提示");break;
                     case 7020: MessageBox.Show("费用不足 请核实！", "信息提示"); break;
                      
                 }
             }


        
        }

      


        public static int time = 0;
        /// <summary>
        /// Set to -1 at the start of each call to the out-string SenMessage and to 1 when that send
        /// returns 0; DuanXinFaSong reads it to decide whether to retry.
        /// </summary>
        public static int Goodider = -1;
         /// <summary>
         /// 发送不带有扩展号的短信，并返回成功和失败的号码
         /// </summary>
         /// <param name="ContentType"></param>
         /// <param name="SendTime"></param>
         /// <param name="SendPhone"></param>
         /// <param name="SendMes"></param>
         /// <param name="fail"></param>
         /// <param name="sucess"></param>
         public void SenMessage(int ContentType, string SendTime, string SendPhone, string SendMes,out string fail,out string sucess)
         {
             // Reset first so that a success from an earlier call is not taken for this one.
             Goodider = -1;
             Int32 SucListSize = 1024;
             Int32 FailListSize = 1024;
             int return1 = -1;
             byte[] SuccList = new byte[1024];
             byte[] FailList = new byte[1024];
             try
             {
                 return1 = SkMultiSend(MDPHandle, ContentType, SendTime, "", SendPhone, SendMes, SuccList, FailList, out SucListSize, out FailListSize);

             }
             catch (Exception e)
             {
                 MessageBox.Show(e.Message);
             }
             if (return1 == 0)
             {
                 Goodider = 1;
                 MessageBox.Show("短信发送成功!", "信息提示");
             }
             else
             {
                 switch (return1)
                 {
                     case 7035: MessageBox.Show("短信内容无效！", "信息提示"); break;
                     case 7031: MessageBox.Show("接收号码无效！", "信息提示"); break;
                     case 7061: MessageBox.Show("部分号码群发被拒绝！", "信息提示"); break;
                     case 7060: MessageBox.Show("群发短信被拒绝！", "信息提示"); break;
                     case -2: MessageBox.Show("传递的号码为空或者是传递的发送内容为空！", "信息提示"); break;
                     case 7020: MessageBox.Show("费用不足 请核实！", "信息提示"); break;

                 }
             }


             // Both out strings are decoded even when the send failed. In that case they hold
             // whatever the call wrote, or are empty.
             fail = System.Text.Encoding.GetEncoding("gb2312").GetString(FailList).TrimEnd('\0');
             sucess = System.Text.Encoding.GetEncoding("gb2312").GetString(SuccList).TrimEnd('\0');



         }
        /// <summary>
        /// 退出服务器登录
        /// </summary>
         public  void ExitLink()
        {
            
            int return1 = 0;
            // Logs out only while IsOnline is set, and clears it only when SkLogout returns 0. The
            // handle is not closed here; CloseSk does that.
            if (IsOnline)
            {
                return1 = SkLogout(MDPHandle);
                if (return1 == 0)
                {
                    IsOnline = false;
                }
                else
                {
                    // A failed logout leaves IsOnline set, so KeepLink and CheckPoint still treat
                    // the gateway as online.
                    MessageBox.Show("退出服务器失败！返回状态码是：" + return1.ToString());
                }
            
            }
        }

        /// <summary>
        /// 关闭连接
        /// </summary>
        public void CloseSk()
        {
         
            int return1 = 0;

            // MDPHandle is zeroed whatever SkClose returns, so 0 means no open handle and a second
            // call does nothing. IsOnline is not touched here.
            if (MDPHandle != 0)
            {
                return1 = SkClose(MDPHandle);
              
                    MDPHandle = 0;
                
            }

          
        }

        public void KeepLink()
        {
            int return1;
            if (IsOnline)
            {
                return1 = SkKeepAlive(MDPHandle);
                // A return of 0 is silent. Codes above 10000 are shown as a failed keep-alive and
                // any other nonzero code as a failed check; calling while not online only shows a
                // dialog.
                if (return1 == 0)
                {
                }
                else if (return1 > 10000)
                {
                    MessageBox.Show("保持连接失败!返回的状态码是：" + return1 + "!");
                }
                 
                else
                  MessageBox.Show("检查失败!返回的状态码是：" + return1 + "!");
            }
            else
            {
                MessageBox.Show("不在线!");
            
            }
           
    
        }

        public string CheckPoint()
        {
            int return1;
            int freePoints;
            // The balance comes back as a string with two sentinels: "-2" when not online, "-1"
            // when the query fails, and otherwise the number, so a balance of 350 gives "350".
            // DuanXinTiaoShu stores this value as it is.
            if (IsOnline)
            {
                return1 = SkQueryAccu(MDPHandle, out freePoints);
                if (return1 == 0)
                {
                    return freePoints.ToString();
                }
                else
                {
                    return "-1";
                }
            }
            else
                return "-2";
        }


        public override bool DuanXinLianJie(object SerialPort, object BaudRate)
        {
            // The two arguments serve as account and password for the gateway. They are recorded
            // in the shared settings even when the login fails, so a later DuanXinFaSong retries
            // with them.
            DuanXinModal.IsReady = LoginServer("se1.china-sms.com", "9900", SerialPort.ToString(),BaudRate.ToString());
            // Runs after the login attempt; a failed first login yields "-2" unless IsOnline was
            // already set by an earlier login.
            DuanXinTiaoShu = CheckPoint();
            DuanXinModal.UserNameOrCom1 = SerialPort.ToString();
            DuanXinModal.PwdOrBTL = BaudRate.ToString();
            return DuanXinModal.IsReady ;
        }

        public override void DuanXinFaSong(string SendPhone, string SendMes, out string fail, out string sucess)
        {
            // IsReady only records the last login result; the send itself decides whether a
            // re-login follows.
            if (DuanXinModal.IsReady)
            {
                // The first attempt uses content type 101 and an empty send time, as do both
                // retries below.
                SenMessage(101, "", SendPhone, SendMes, out fail, out sucess);
                // Only a send that returned 0 ends here. Any failure falls through to a fresh
                // login and one resend, whose out strings replace those of the first attempt.
                if (Goodider == 1) return;
                if (!string.IsNullOrEmpty(DuanXinModal.UserNameOrCom1))
                {
                    if (LoginServer("se1.china-sms.com", "9900", DuanXinModal.UserNameOrCom1, DuanXinModal.PwdOrBTL))
                    {
                        DuanXinModal.IsReady = true;
                        SenMessage(101, "", SendPhone, SendMes, out fail, out sucess);



                    }
                    else {
                        // A failed re-login returns empty out strings and discards the lists from
                        // the first attempt.
                        fail = "";
                        sucess = "";
                    }
                }
                else
                {
                    MessageBox.Show("请先进行短信配置！");
                    fail = "";
                    sucess = "";
                    return;
                }





            }
            else
            {
                // When not ready, it logs in with the recorded account and password before the
                // only send attempt.
                if (!string.IsNullOrEmpty(DuanXinModal.UserNameOrCom1))
                {
                    if (LoginServer("se1.china-sms.com", "9900", DuanXinModal.UserNameOrCom1, DuanXinModal.PwdOrBTL))
                    {
                        DuanXinModal.IsReady = true;
                        SenMessage(101, "", SendPhone, SendMes, out fail, out sucess);



                    }
                    else
                    {
                        // LoginServer has already shown a dialog for known login failure codes, so
                        // only the empty out strings remain to be set here.
                        fail = "";
                        sucess = "";
                    }
                    return;
                }
                else
                {
                    MessageBox.Show("请先进行短信配置！");
                    fail = "";
                    sucess = "";
                    return;
                }


            }


        }

        



    }

   
}
