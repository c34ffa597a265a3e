using System.Windows;

namespace Velnotec;

/// <summary>
/// Interaction logic for App.xaml
/// </summary>
public partial class App : Application
{
}
