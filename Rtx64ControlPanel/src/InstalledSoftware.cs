/*
 * Holds one installed product's code and version, plus licensing details in public fields. Only
 * ProductCode and Version raise PropertyChanged; writing the public fields notifies nobody.
 * ProductCode has a private setter, so it is fixed once the constructor sets it.
 */
using System;
using System.ComponentModel;
using RennoLix.RTX64;

namespace Rtx64ControlPanel
{
    public class InstalledSoftware : INotifyPropertyChanged
    {
        private string _productCode;
        private string _version;
        public string featureDisplayName;
        public bool isLicensed;
        public bool isEval;
        public DateTime expirationDate;
        public bool isExpired;
        public bool isDongle;

        public string ProductCode
        {
            get => _productCode;
            private set
            {
                _productCode = value;
                OnPropertyChanged("ProductCode");
            }
        }

        public string Version
        {
            get => _version;
            set
            {
                _version = value;
                OnPropertyChanged("Version");
            }
        }

        public string edition = "";
        public string hostid = "";

        public InstalledSoftware(string productCode, string version)
        {
            // A null or empty product code throws RTX64InvalidArgumentException naming the
            // productCode parameter.
            if (string.IsNullOrEmpty(productCode))
            {
                throw new RTX64InvalidArgumentException("InstalledSoftare: Invalid product code", "productCode");
            }

            // A null or empty version falls back to "4".
            if (string.IsNullOrEmpty(version))
            {
                version = 4.ToString();
            }

            ProductCode = productCode;
            Version = version;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
