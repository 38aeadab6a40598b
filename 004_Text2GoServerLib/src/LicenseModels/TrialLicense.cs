/*
 * Holds a licence key, a count of remaining days and a product name. All three are set once in the
 * constructor and only read afterwards. Because it derives from the component-model License type,
 * it can be used wherever that base type is expected.
 */
namespace LicenseModels
{
    /// <summary>
    /// TrialLicense Class
    /// </summary>
    internal  class TrialLicense : System.ComponentModel.License
    {
        /// <summary>
        /// Returned through the LicenseKey override exactly as given, null included.
        /// </summary>
        private string licenseKey;

        /// <summary>
        /// Taken as the caller computed it and never checked here, so zero or negative values pass
        /// through unchanged.
        /// </summary>
        private int remainingDays;

        private string productName;

        /// <summary>
        /// TrialLicense constructor.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public TrialLicense(string licenseKey, int remainingDays, string productName)
        {
            this.licenseKey = licenseKey;
            this.remainingDays = remainingDays;
            this.productName = productName;
        }

        /// <summary>
        /// Overrides ComponentModel.License.LicenseKey
        /// </summary>
        public override string LicenseKey
        {
            // Overriding this getter is required, because LicenseKey is abstract on the base
            // License type.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return licenseKey; }
        }

        /// <summary>
        /// Returns the product name.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetProductName()
        { return productName; }

        /// <summary>
        /// Returns the remaining days.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int GetRemainingDays()
        { return remainingDays; }

        /// <summary>
        /// Overrides ComponentModel.License.Dispose
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void Dispose()
        { }
    }
}
