namespace CarbCounter.ViewModels
{
    public class MainViewModel
    {
        public bool IsDataLoaded { get; private set; }

        // Nothing in the view binds to the view model, so loading only marks it loaded
        public void LoadData()
        {
            this.IsDataLoaded = true;
        }
    }
}
