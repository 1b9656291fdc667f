using System.Windows;
using CarbCounter.ViewModels;

namespace CarbCounter
{
    public class App : Application
    {
        private static MainViewModel viewModel = null;

        /// <summary>
        /// The page's view model, made on first use.
        /// </summary>
        public static MainViewModel ViewModel
        {
            get
            {
                if (viewModel == null)
                {
                    viewModel = new MainViewModel();
                }
                return viewModel;
            }
        }
    }
}
