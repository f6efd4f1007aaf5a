/*
 * Abstract base for the message senders: each subclass implements connecting and sending, while
 * the connection settings and the IsReady flag are static, so every instance of every subclass
 * reads and writes one shared copy. A subclass's connect method records its settings there, and
 * its send method reads them back to reconnect.
 */
using System.Windows.Forms;

namespace WFADuanXinMoKuai
{
    public  abstract class DuanXinModal
    {

        private string remark;

        public string Remark
        {
            get { return remark; }
            set { remark = value; }
        }


        protected DuanXinModal()
        {

        }


        //客户端设置的短信账户或者在短信猫设置的端口
        private static string userNameOrCom1;
        public static string UserNameOrCom1
        {
            get { return DuanXinModal.userNameOrCom1; }
            set { DuanXinModal.userNameOrCom1 = value; }
        }

        private static string pwdOrBTL;
        public static string PwdOrBTL
        {
            get { return DuanXinModal.pwdOrBTL; }
            set { DuanXinModal.pwdOrBTL = value; }
        }

        //短信猫连接是否备好状态
        public static bool IsReady = false;


        public abstract bool DuanXinLianJie(object SerialPort, object BaudRate);

        /// <summary>
        /// Reports the outcome through the two out strings rather than a return value.
        /// </summary>
        public abstract void DuanXinFaSong(string SendPhone, string SendMes, out string fail, out string sucess);
        //客户端剩余短信条数
        private string duanXinTiaoShu;

        public string DuanXinTiaoShu
        {
            get { return duanXinTiaoShu; }
            set { duanXinTiaoShu = value; }
        }

    }
}
