/*
 * WPF Application subclass whose constructor is empty, adding no behavior.
 */
using System.Windows;

namespace PACTwareNetWPF
{
    public class App : Application
    {
        public App()
        {
        }
    }
}
