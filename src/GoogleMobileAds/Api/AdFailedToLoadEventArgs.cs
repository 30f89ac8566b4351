namespace GoogleMobileAds.Api
{
    using System;

    /// <summary>
    /// Class containing the args containing the error message from a
    /// ad failed to load event.
    /// </summary>
    public class AdFailedToLoadEventArgs : EventArgs
    {
        /// <summary>
        /// Has no default value, so it stays null until set.
        /// </summary>
        public string Message { get; set; }
    }
}
