using System.Windows;

namespace DormeLix
{
    /// <summary>
    /// App.xaml 的交互逻辑：启动 MainWindow
    /// </summary>
    public partial class App : Application
    {
    }
}
