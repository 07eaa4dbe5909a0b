/*
 * Shows a help window whose text block is filled in code with Chinese help text in four numbered
 * sections: features, usage, limitations and bug reporting. A confirm button closes the window.
 */
namespace _9_patch
{
    using System.Windows;

    /// <summary>
    /// Logic for the HelpDialog.xaml
    /// </summary>
    public partial class HelpDialog : Window
    {
        public HelpDialog()
        {
            // This must run before tb_help is used, because the XAML-named text block is created
            // here and would otherwise still be null.
            this.InitializeComponent();
            // The first section is assigned with = and the later parts are appended with +=, so
            // the order of these statements is the order shown on screen.
            this.tb_help.Text = "(1) 功能\n" +
                                "    ① 支持将png格式图片直接转换成无黑边的9.png格式文件\n" +
                                "    ② 支持直接编辑9.png文件，获取源9.png的标志信息，根据用户\n" +
                                "    　 编辑情况对原始信息进行替换\n";
            this.tb_help.Text += "(2) 如何使用\n" +
                                 "    ① 使用导入或将图片拖拽至图片列表区域，可开始编辑图片\n" +
                                 "    ② 在图片四周的绿色区域，可对图像进行标记操作\n" +
                                 "    ③ 由于个人能力问题，导致此工具处理大图片时会很卡，可勾上\n" +
                                 "    　 \"关闭自动刷新\"以改善效率问题，预览效果时，可手动点刷新\n";
            // This continues the usage section with its fourth item rather than starting a new
            // section.
            this.tb_help.Text += "    ④ 在标记过程中，点击\"查看标志位\"按钮，可查看标记状况，0为\n" +
                                 "    　 未标记，1为已标记\n";
            this.tb_help.Text += "(3) 缺陷\n" +
                                 "    ① 对内容区域（下方，右方）进行标记时，只能为一条线段，如\n" +
                                 "    　 为多段线段，则以第一条为准，左上方则无此限制\n" +
                                 "    ② 还是由于能力问题，保存文件时不能对文件进行覆盖操作\n";
            this.tb_help.Text += "(4) Bug提交\n" +
                                 "    ① 邮箱：support@mail.example\n" +
                                 "    ② 可在MIUI论坛给我发站内信，用户名：sample_user\n";
        }

        private void btn_confirm_Click(object sender, RoutedEventArgs e)
        {
            // Closes this help window.
            this.Close();
        }
    }
}
