using System.Windows;

namespace NorneMex
{
    public partial class App : Application
    {
    }
}
