/*
 * Shows a window of hardware and firmware details, with every label taken from a per-language text
 * file and every value read from SMBIOS tables, the registry and WMI. The constructor wires up
 * input handlers. On load, LoadLanguageStrings first sets each bound property to its label
 * followed by " : ", and the SMBIOS, registry and memory readers then append their values to those
 * same properties. Each setter raises PropertyChanged, so with DataContext set to the window
 * itself, the XAML bindings show the combined text. Grid rows 6 and 7 start hidden and appear with
 * Ctrl+Alt+S.
 */
using Microsoft.Win32;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Management;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace SysInfoEx
{
    /// <summary>
    /// MainWindow.xaml 的互动逻辑
    /// </summary>
    public partial class MainWindow : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Returns the user's UI language as a numeric language identifier, which
        /// LoadLanguageStrings passes to CultureInfo to choose the strings file.
        /// </summary>
        [DllImport("kernel32.dll")]
        private static extern UInt16 GetUserDefaultUILanguage();

        #region Data Members
        /// <summary>
        /// Each backing field pairs with a property whose setter raises PropertyChanged under its
        /// own name; the string passed must match the property name exactly, or the binding will
        /// not refresh.
        /// </summary>
        private string _ProductName;
        public string ProductName
        {
            get { return _ProductName; }
            set { _ProductName = value; OnPropertyChanged("ProductName"); }
        } 
        
        private string _ProductNumber;
        public string ProductNumber
        {
            get { return _ProductNumber; }
            set { _ProductNumber = value; OnPropertyChanged("ProductNumber"); }
        }
        
        private string _Bios;
        public string Bios
        {
            get { return _Bios; }
            set { _Bios = value; OnPropertyChanged("Bios"); }
        }

        private string _SystemInfomation;
        public string SystemInfomation
        {
            get { return _SystemInfomation; }
            set { _SystemInfomation = value; OnPropertyChanged("SystemInfomation"); }
        }

        private string _ProcessorName;
        public string ProcessorName
        {
            get { return _ProcessorName; }
            set { _ProcessorName = value; OnPropertyChanged("ProcessorName"); }
        }
        
        private string _TotalMemory;
        public string TotalMemory
        {
            get { return _TotalMemory; }
            set { _TotalMemory = value; OnPropertyChanged("TotalMemory"); }
        }
     
        private string _KeyboardRevision;
        public string KeyboardRevision
        {
            get { return _KeyboardRevision; }
            set { _KeyboardRevision = value; OnPropertyChanged("KeyboardRevision"); }
        }

        private string _MHz;
        public string MHz
        {
            get { return _MHz; }
            set { _MHz = value; OnPropertyChanged("MHz"); }
        }

        private string _Unknown;
        public string Unknown
        {
            get { return _Unknown; }
            set { _Unknown = value; OnPropertyChanged("Unknown"); }
        }
        
        private string _GHz;
        public string GHz
        {
            get { return _GHz; }
            set { _GHz = value; OnPropertyChanged("GHz"); }
        }
        
        private string _OK;
        public string OK
        {
            get { return _OK; }
            set { _OK = value; OnPropertyChanged("OK"); }
        }
        
        private string _MB;
        public string MB
        {
            get { return _MB; }
            set { _MB = value; OnPropertyChanged("MB"); }
        }        

        private string _GB;
        public string GB
        {
            get { return _GB; }
            set { _GB = value; OnPropertyChanged("GB"); }
        }
                
        private string _Advanced;
        public string Advanced
        {
            get { return _Advanced; }
            set { _Advanced = value; OnPropertyChanged("Advanced"); }
        }
                
        private string _SerialNumber;
        public string SerialNumber
        {
            get { return _SerialNumber; }
            set { _SerialNumber = value; OnPropertyChanged("SerialNumber"); }
        }
                        
        private string _SoftwareBuildID;
        public string SoftwareBuildID
        {
            get { return _SoftwareBuildID; }
            set { _SoftwareBuildID = value; OnPropertyChanged("SoftwareBuildID"); }
        }
        
        private string _MotherboardID;
        public string MotherboardID
        {
            get { return _MotherboardID; }
            set { _MotherboardID = value; OnPropertyChanged("MotherboardID"); }
        }        

        private string _FeatureByte;
        public string FeatureByte
        {
            get { return _FeatureByte; }
            set { _FeatureByte = value; OnPropertyChanged("FeatureByte"); }
        }  
        
        private string _OSVersion;
        public string OSVersion
        {
            get { return _OSVersion; }
            set { _OSVersion = value; OnPropertyChanged("OSVersion"); }
        }                
        
        private string _ServiceID;
        public string ServiceID
        {
            get { return _ServiceID; }
            set { _ServiceID = value; OnPropertyChanged("ServiceID"); }
        }                       
        #endregion


        public MainWindow()
        {
            InitializeComponent();
            // Binding to the window itself lets the XAML bind directly to the properties below.
            this.DataContext = this;
            MouseDown += MainWindow_MouseDown;
            ButtonOk.Click += ButtonOk_Click;
            ButtonAdvanced.Click += ButtonAdvanced_Click;
            this.Loaded += MainWindow_Loaded;
            this.KeyUp += MainWindow_KeyUp;
        }

        /// <summary>
        /// ctrl - alt - s 顯示主機板編號
        /// </summary>
        private void MainWindow_KeyUp(object sender, KeyEventArgs e)
        {
            // The mask only checks that both Ctrl and Alt are down, so the shortcut also fires
            // with Shift held as well.
            if (e.Key == Key.S && ((Keyboard.Modifiers & (ModifierKeys.Alt | ModifierKeys.Control)) == (ModifierKeys.Alt | ModifierKeys.Control)))
            {
                if (sender is MainWindow)
                {
                    // Restores rows 6 and 7, which MainWindow_Loaded collapsed to zero height,
                    // giving each a 50* share of the grid.
                    DataGrid.RowDefinitions[6].Height = new GridLength(50, GridUnitType.Star);
                    DataGrid.RowDefinitions[7].Height = new GridLength(50, GridUnitType.Star);
                } 
            }
            // Marks every key-up as handled, not just the shortcut.
            e.Handled = true;
        }

        /// <summary>
        /// Labels must be loaded before the hardware values below are appended; if the order were
        /// reversed, the label assignments would overwrite the values. A label key missing from the
        /// file leaves its property null, and the += then shows only the value.
        /// </summary>
        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            //獲取系統語言
            LoadLanguageStrings();

            //係統如果是語言内容，則窗口文本由右向左顯示
            if (System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName.ToLower() == "he" ||
                System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName.ToLower() == "ar")
            {
                // The mirroring is based on CurrentCulture, whereas LoadLanguageStrings picks its
                // file from the UI language, so the two can differ.
                this.FlowDirection = FlowDirection.RightToLeft;
            }

            SMBiosReader.SMBiosReaderType0 t0 = new SMBiosReader.SMBiosReaderType0();
            Bios += t0.BiosVersion + "-" + t0.BIOSReleaseDate;

            SMBiosReader.SMBiosReaderType1 t1 = new SMBiosReader.SMBiosReaderType1();
            ProductName += t1.ProductName;
            ProductNumber += t1.SkuNumber;
            SerialNumber += t1.SerialNumber;

            SMBiosReader.SMBiosReaderType11 t11 = new SMBiosReader.SMBiosReaderType11();
            SoftwareBuildID += t11.BuildId;
            FeatureByte += t11.FeatureByte;
            OSVersion += t11.OSVersion;

            SMBiosReader.SMBiosReaderType2 t2 = new SMBiosReader.SMBiosReaderType2();
            MotherboardID += t2.MotherboardId;
            KeyboardRevision += t2.KeyboardRevision;  

            SMBiosReader.SMBiosReaderType4 t4 = new SMBiosReader.SMBiosReaderType4();
            ProcessorName += t4.ProcessorName;

            try
            {
                // If the warranty key or its value is missing, the read throws; the catch then
                // collapses row 8 instead of showing an empty field.
                using (RegistryKey warranty = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Hewlett-Packard\HPActiveSupport\HPSF\Warranty"))
                {
                    ServiceID += warranty.GetValue("Born_On_Date").ToString();
                }
            }
            catch 
            {
                DataGrid.RowDefinitions[8].Height = new GridLength(0, GridUnitType.Star);
            }

            ulong totalmemory = 0;
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT Capacity FROM Win32_PhysicalMemory"))
            using (ManagementObjectCollection memories = searcher.Get())
            {
                foreach (ManagementObject queryObj in memories)
                {
                    using (queryObj)
                    {
                        // Capacity is in bytes per installed module, so the loop adds up all the
                        // modules.
                        totalmemory += Convert.ToUInt64(queryObj.Properties["Capacity"].Value);
                    }
                }
            }
            // Converts bytes to MB. At 1024 MB or more it switches to GB using integer division:
            // two 8 GB modules give 17179869184 bytes, then 16384 MB, then "16"; 1536 MB truncates
            // to "1". The unit words come from the GB and MB strings loaded from the language
            // file.
            totalmemory = totalmemory / 1024 / 1024;
            if (totalmemory >= 1024)
            {
                totalmemory = totalmemory / 1024;
                TotalMemory += totalmemory.ToString() + " " + GB;
            }
            else
                TotalMemory += totalmemory.ToString() + " " + MB;

            // Rows 6 and 7 stay hidden until the Ctrl+Alt+S handler restores them.
            DataGrid.RowDefinitions[6].Height = new GridLength(0, GridUnitType.Star);
            DataGrid.RowDefinitions[7].Height = new GridLength(0, GridUnitType.Star);
        }

        private void ButtonAdvanced_Click(object sender, RoutedEventArgs e)
        {
            // Starts System Information from the Microsoft Shared folder under Common Program
            // Files, then closes this window's application.
            Process.Start(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonProgramFiles) + @"\Microsoft Shared\MSInfo\msinfo32.exe");
            Application.Current.Shutdown();
        }

        private void ButtonOk_Click(object sender, RoutedEventArgs e)
        {
            Application.Current.Shutdown();
        }

        private void MainWindow_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                // Lets the window be dragged by pressing the left button anywhere on it that does
                // not handle the click itself.
                DragMove();
            }
        }

        private void LoadLanguageStrings()
        {
            // The culture name is upper-cased to build the file name, so a UI language of
            // Traditional Chinese (Taiwan) leads to Strings\ZH-TW.ini.
            string CultureName = CultureInfo.GetCultureInfo(GetUserDefaultUILanguage()).Name.ToUpper();
            // The relative path is resolved against the process's current directory, not the
            // executable's folder.
            string FileName = "Strings\\" + CultureName + ".ini";

            if (!File.Exists(FileName))
            {
                // Falls back to English if there is no file for this culture; if the fallback file
                // is also missing, ReadLines throws.
                FileName = "Strings\\EN-US.ini";
            }

            foreach (string line in File.ReadLines(FileName))
            {
                // Only lines that split into exactly two parts are used, so a label that itself
                // contains '=' is skipped, and so is any line without one.
                string[] Item = line.Split('=');
                if (Item.Length == 2)
                {
                    if (Item[0] == "ITEM0001")
                    {
                        // Field labels get " : " appended so that MainWindow_Loaded can add the
                        // value directly. Strings used on their own, such as SystemInfomation, OK,
                        // MB, GB and Advanced, are stored as read.
                        ProductNumber = Item[1] + " : ";
                    }
                    else if (Item[0] == "ITEM0002")
                    {
                        Bios = Item[1] + " : ";
                    }
                    else if (Item[0] == "ITEM0003")
                    {
                        SystemInfomation = Item[1];
                    }
                    else if (Item[0] == "ITEM0004")
                    {
                        ProductName = Item[1] + " : ";
                    }
                    else if (Item[0] == "ITEM0005")
                    {
                        ProcessorName = Item[1] + " : ";
                    }
                    else if (Item[0] == "ITEM0006")
                    {
                        TotalMemory = Item[1] + " : ";
                    }
                    else if (Item[0] == "ITEM0007")
                    {
                        KeyboardRevision = Item[1] + " : ";
                    }
                    else if (Item[0] == "ITEM0008")
                    {
                        MHz = Item[1] + " : ";
                    }
                    else if (Item[0] == "ITEM0009")
                    {
                        Unknown = Item[1] + " : ";
                    }
                    else if (Item[0] == "ITEM0010")
                    {
                        GHz = Item[1] + " : ";
                    }
                    else if (Item[0] == "ITEM0011")
                    {
                        OK = Item[1];
                    }
                    else if (Item[0] == "ITEM0012")
                    {
                        MB = Item[1];
                    }
                    else if (Item[0] == "ITEM0015")
                    {
                        GB = Item[1];
                    }
                    else if (Item[0] == "ITEM0016")
                    {
                        Advanced = Item[1];
                    }
                    else if (Item[0] == "ITEM0017")
                    {
                        SerialNumber = Item[1] + " : ";
                    }
                    else if (Item[0] == "ITEM0026")
                    {
                        SoftwareBuildID = Item[1] + " : ";
                    }
                    else if (Item[0] == "ITEM0027")
                    {
                        MotherboardID = Item[1] + " : ";
                    }
                    else if (Item[0] == "ITEM0028")
                    {
                        FeatureByte = Item[1] + " : ";
                    }
                    else if (Item[0] == "ITEM0029")
                    {
                        OSVersion = Item[1] + " : ";
                    }
                    else if (Item[0] == "ITEM0030")
                    {
                        ServiceID = Item[1] + " : ";
                        // Stops reading at this key, so any lines after it in the file are
                        // ignored.
                        break;
                    }
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string strPropertyName)
        {
            // With no bindings attached the handler is null, and the setters then only store the
            // value.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(strPropertyName));
            }
        }
    }
}
