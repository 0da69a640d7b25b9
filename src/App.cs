/*
 * Gives each new App a MainPage as its first page.
 */
using Microsoft.Maui.Controls;

namespace Tickets.UI;

public class App : Application
{
    public App()
    {
        MainPage = new MainPage();
    }
}
