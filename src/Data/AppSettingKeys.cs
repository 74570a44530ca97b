namespace DayCareRecordingPelviTor.Data
{
    /// <summary>
    /// Names of the stored settings; the centre values are the keys SettingsRepository.EnsureDefaults
    /// writes. InstalledLicenseKey names the registry value that holds the activated key.
    /// </summary>
    public static class AppSettingKeys
    {
        public const string CentreName = "CenterName";
        public const string CentreAddress = "Address";
        public const string Phone = "Phone";
        public const string Email = "Email";
        public const string PaymentNotes = "PaymentNotes";
        public const string InvoiceFooter = "ReceiptTemplate";
        public const string LicenseNotes = "LicenseNotes";
        public const string InstalledLicenseKey = "InstalledLicenseKey";
    }
}
