/*
 * Declares the WPF application class, adding nothing to Application.
 */
using System.Windows;

namespace JalvoNo
{
    public class App : Application
    {
    }
}
