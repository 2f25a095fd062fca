using System.Windows;
using System.Windows.Controls;

namespace Nordevio.Client;

public partial class MainWindow
{
}
