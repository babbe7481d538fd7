/*
 * Starts the app: when it launches, it creates the app controller and waits for that controller to
 * set up navigation. Sleep and resume do nothing.
 */
using System;

using Xamarin.Forms;

using ZenraDor.Controllers;

namespace ZenraDor
{
    public class App : Application
	{
        public AppController MainController { get; set; }

		public App ()
		{

		}

		protected override async void OnStart ()
		{
            // Handle when your app starts
            MainController = new AppController();
            await MainController.InitializeNavigationAsync ();
		}

		protected override void OnSleep ()
		{
		}

		protected override void OnResume ()
		{
		}
	}
}
