using System;
using System.Windows.Forms;

namespace Authentication
{
    public partial class Form1 : Form
    {
        private readonly string ClientID;

        public Form1()
        {
            InitializeComponent();

            //與 Main 相同，先讀 64 位元，再讀 32 位元
            ClientID = Program.ClientID_x64();
            if (string.IsNullOrEmpty(ClientID) || ClientID == "-1")
            {
                ClientID = Program.ClientID_x32();
            }
            label1.Text = "此電腦尚未通過認證。\n用戶ID：" + ClientID;
        }

        private void button1_Click(object sender, EventArgs e)
        {
            //向伺服器註冊此電腦，成功則關閉視窗
            if (Program.RegisterAPI_check("insert", ClientID))
            {
                Close();
            }
            else
            {
                label1.Text = "認證失敗，請稍後再試。\n用戶ID：" + ClientID;
            }
        }
    }
}
