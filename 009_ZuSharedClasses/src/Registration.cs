/*
 * Keeps the program's licence state in static fields and stores its licence data as values in the
 * local-machine registry, accessed through ModifyRegistry. CheckIfRegistered decides registration.
 * Networked installs compare a code generated from the stored licence name, product type and
 * licence type with the stored code. Other installs decrypt a stored activation value and compare
 * it with the machine's hardware ID. The same method sets the product type, using trial days
 * counted from the install date when no licence holds. Other helpers extend the trial, save its
 * activation choice and draw the unregistered watermark and credits image.
 */
using System;
using Microsoft.Win32;
using ZuSharedClasses.Localization;
using procRA;
using System.Drawing;
using UMFrameActions;


namespace ZuiOSLib
{

    public partial class Registration
    {
        /// <summary>
        /// Set by RecordActivation, TrialDaysLeft and CheckIfRegistered; false until one of them
        /// runs.
        /// </summary>
        private static bool mRegistered = false;
        /// <summary>
        /// Starts as Studio3. CheckIfRegistered overwrites it, and so does a successful read of
        /// NetworkProductType.
        /// </summary>
        private static ProductType productType = ProductType.Studio3;
        /// <summary>
        /// Length in days, to which ReadTrialDaysLeft adds TrialExtensionDays.
        /// </summary>
        private const int TL = 7; // trial length here
        /// <summary>
        /// Only ever set to true, by ActiveStudio3Trial or SaveTrialActivationState, and read by
        /// CheckIfRegistered.
        /// </summary>
        private static bool studio3TrialActive = false;
        /// <summary>
        /// Set by CheckIfRegistered when a registered Studio user is moved onto a running Studio3
        /// trial.
        /// </summary>
        private static bool registeredOriginalUser = false;

        /// <summary>
        /// Saved by member name as text and read back with Enum.Parse, so renaming a member stops
        /// earlier saved values from parsing.
        /// </summary>
        public enum TrialActivationState
        {
            NotSaved,
            DoActivate,
            DontActivate
        }
        public static bool NetworkedVersion
        {
            get
            {
                return AppBaseSettings.AppSettings.IsNetworkedVersion;
            }
        }

        public static bool IsBeta
        {
            get
            {
                return AppBaseSettings.AppSettings.IsBeta;
            }
        }

        public static bool Registered
        {
            get
            {
                return mRegistered;
            }
        }


        /// <summary>
        /// Networked builds get a localized word appended after a space.
        /// </summary>
        public static string Version
        {
            get
            {
                AppBaseSettings.ModifyRegistry.ModifyRegistry localMachine = new AppBaseSettings.ModifyRegistry.ModifyRegistry(Registry.LocalMachine);
                string version = localMachine.Read("Version");

                if (NetworkedVersion)
                    version += " " + LocalizeTools.GetString("Networked");

                return version;
            }
        }

        public static string RegCode
        {
            get
            {
                AppBaseSettings.ModifyRegistry.ModifyRegistry localMachine = new AppBaseSettings.ModifyRegistry.ModifyRegistry(Registry.LocalMachine);
                string regCode = localMachine.Read("regc");

                return regCode;
            }
        }

        public static string LicencedTo
        {
            get
            {

                AppBaseSettings.ModifyRegistry.ModifyRegistry localMachine = new AppBaseSettings.ModifyRegistry.ModifyRegistry(Registry.LocalMachine);
                string licencedTo = localMachine.Read("LicencedTo");

                return licencedTo;
            }
        }

        /// <summary>
        /// The stored value is decrypted with NetworkCode as the key. Any exception gives null,
        /// which CheckIfRegistered passes on to GenerateNetworkCode.
        /// </summary>
        public static string NetworkLicencedTo
        {
            get
            {
                 try{
                AppBaseSettings.ModifyRegistry.ModifyRegistry localMachine = new AppBaseSettings.ModifyRegistry.ModifyRegistry(Registry.LocalMachine);
                string networkLicenceTo = localMachine.Read("NetworkLicenceTo");
                string licencedTo = Encryption.Crypt(networkLicenceTo, NetworkCode, false);

                return licencedTo;
                 }
                 catch { return null; }
            }
        }


        public static string NetworkCode
        {
            get
            {

              AppBaseSettings.ModifyRegistry.ModifyRegistry localMachine = new AppBaseSettings.ModifyRegistry.ModifyRegistry(Registry.LocalMachine);
                string networkCode = localMachine.Read("NetworkCode");

                return networkCode;
            }
        }

        /// <summary>
        /// Decrypted with NetworkCode and parsed by member name; any failure, including a missing
        /// value, gives FourUsers.
        /// </summary>
        public static NetworkLicenceType NetworkLicenceType
        {
            get
            {
                try
                {
                    AppBaseSettings.ModifyRegistry.ModifyRegistry localMachine = new AppBaseSettings.ModifyRegistry.ModifyRegistry(Registry.LocalMachine);
                    string networkLicenceType = localMachine.Read("NetworkLicenceType");
                    string ntype = Encryption.Crypt(networkLicenceType, NetworkCode, false);
                    NetworkLicenceType licenceType = (NetworkLicenceType)Enum.Parse(typeof(NetworkLicenceType), ntype);

                    return licenceType;
                }
                catch
                {
                    return NetworkLicenceType.FourUsers;
                }
            }
        }

        /// <summary>
        /// A successful read also overwrites the shared productType, so Product changes after this
        /// getter runs. On failure it returns Studio and leaves productType alone.
        /// </summary>
        public static ProductType NetworkProductType
        {
            get
            {
                try
                {
                    AppBaseSettings.ModifyRegistry.ModifyRegistry localMachine = new AppBaseSettings.ModifyRegistry.ModifyRegistry(Registry.LocalMachine);
                    string networkProductType = localMachine.Read("NetworkProductType");
                    string ntype = Encryption.Crypt(networkProductType, NetworkCode, false);
                    ProductType prodType=(ProductType)Enum.Parse(typeof(ProductType), ntype);
                    productType = prodType;

                    return prodType;
                }
                catch
                {
                    return ProductType.Studio;
                }
            }
        }

        public static ProductType Product
        {
            get
            {
                return productType;
            }
        }

        /// <summary>
        /// x keeps only the result of the last Write. The LicencedTo write alone therefore decides
        /// whether mRegistered is set or an exception is thrown.
        /// </summary>
        public static void RecordActivation(string activationcode, string regcode, string productKey, string licencedTo)
        {
            AppBaseSettings.ModifyRegistry.ModifyRegistry localMachine = new AppBaseSettings.ModifyRegistry.ModifyRegistry(Registry.LocalMachine);

            Exception x = localMachine.Write("global-ss", activationcode);
            x = localMachine.Write("regc",regcode);
            x = localMachine.Write("studio-ss",productKey);
            x = localMachine.Write("LicencedTo", licencedTo);
            if (x == null)
            {
                mRegistered = true;
                return;
            }
            else
            {
                throw x;
            }
        }

        /// <summary>
        /// Stored as given; TrialExtensionDays decrypts it when read.
        /// </summary>
        public static void SetTrialExtensionKey(string extKey)
        {
            AppBaseSettings.ModifyRegistry.ModifyRegistry localMachine = new AppBaseSettings.ModifyRegistry.ModifyRegistry(Registry.LocalMachine);
            localMachine.Write("extKey", extKey);
        }

        /// <summary>
        /// A missing key gives 0, and so does a decrypted value that is not an integer, because
        /// TryParse leaves exD at 0.
        /// </summary>
        public static int TrialExtensionDays
        {
            get
            {
                AppBaseSettings.ModifyRegistry.ModifyRegistry localMachine = new AppBaseSettings.ModifyRegistry.ModifyRegistry(Registry.LocalMachine);
                string extKey = localMachine.Read("extKey");

                if (string.IsNullOrEmpty(extKey))
                    return 0;

                string extDaysStr = Encryption.Crypt(extKey, false);

                int exD=0;
                int.TryParse(extDaysStr, out exD);
                return exD;
            }
        }

        /// <summary>
        /// Example: 7 days plus 3 extension days is 10; installed 4 whole days ago leaves 6. Below
        /// 0 becomes 0, and above the total, as with an install date in the future, also becomes 0.
        /// </summary>
        public static int ReadTrialDaysLeft()
        {
            AppBaseSettings.ModifyRegistry.ModifyRegistry localMachine = new AppBaseSettings.ModifyRegistry.ModifyRegistry(Registry.LocalMachine);
            DateTime dateInstalled = Encryption.ReadDateInstalled();
            int totalTrialLength = TL + TrialExtensionDays;
            int daysLeft = totalTrialLength - (System.DateTime.Now - dateInstalled).Days;

            if (daysLeft < 0)
                daysLeft = 0;
            if (daysLeft > totalTrialLength )
                daysLeft = 0;

            return daysLeft;
        }

        public static void ActiveStudio3Trial()
        {
            studio3TrialActive = true;
        }

        /// <summary>
        /// Saving any state, DontActivate included, also marks the Studio3 trial as active.
        /// </summary>
        public static void SaveTrialActivationState(TrialActivationState state)
        {
            AppBaseSettings.ModifyRegistry.ModifyRegistry localMachine = new AppBaseSettings.ModifyRegistry.ModifyRegistry(Registry.LocalMachine);
            localMachine.Write("TrialActivationState", state.ToString());
            studio3TrialActive = true;
        }

        /// <summary>
        /// No stored value gives NotSaved; stored text that matches no member name makes Enum.Parse
        /// throw.
        /// </summary>
        public static TrialActivationState SavedTrialActivationState
        {
            get
            {
                TrialActivationState saveState = TrialActivationState.NotSaved;
                AppBaseSettings.ModifyRegistry.ModifyRegistry localMachine = new AppBaseSettings.ModifyRegistry.ModifyRegistry(Registry.LocalMachine);
                string ts=localMachine.Read("TrialActivationState");

                if (string.IsNullOrEmpty(ts))
                    return saveState;

                saveState=(TrialActivationState)Enum.Parse(typeof(TrialActivationState),ts);

                return saveState;
            }
        }

        public static bool Studio3TrialActive
        {
            get
            {
                return studio3TrialActive;
            }
        }

        /// <summary>
        /// Also marks the program as registered while trial days remain. Any exception counts as 0
        /// days and leaves mRegistered unchanged.
        /// </summary>
        public static int TrialDaysLeft()
        {
            try
            {
                int daysLeft = ReadTrialDaysLeft();
                if( daysLeft>0 )
                    mRegistered=true;

                return daysLeft;
            }

            catch
            {
                return 0;
            }
        }

        public static bool RegisteredOriginalUser
        {
            get
            {
                return registeredOriginalUser;	
            }
        }


        /// <summary>
        /// Returns whether a full licence is in place, updating mRegistered, productType and
        /// possibly registeredOriginalUser along the way.
        /// </summary>
        public static bool CheckIfRegistered()
        {
            // The networked path returns early. productType is left as set by reading
            // NetworkProductType in the GenerateNetworkCode call.
            if (NetworkedVersion)
            {
                //Check the reg 
                string lTo = NetworkLicencedTo;
                string nCode = NetworkCode;
                string genNC = procRA.Encryption.GenerateNetworkCode(lTo, NetworkProductType, NetworkLicenceType);
                // Case-insensitive comparison, and a null generated code never matches. On failure
                // mRegistered is not cleared.
                if (genNC != null && string.Compare(genNC, nCode, true) == 0)
                {
                    mRegistered = true;
                    return true;
                }
                else
                    return false;
            }

            AppBaseSettings.ModifyRegistry.ModifyRegistry localMachine = new AppBaseSettings.ModifyRegistry.ModifyRegistry(Registry.LocalMachine);

            string regC64 = localMachine.Read("global-ss");
            string regCode = localMachine.Read("regc");
            // Both values must exist, since regc is the key used to decrypt global-ss.
            if (regC64 == null || regCode == null)
            {
                mRegistered = false;
            }
            else
            {
                string hardwareID=Hardware.GetHardwareID();

                try
                {
                    string regC = Encryption.Crypt(regC64, regCode, false);
                    if (regC == null)
                        mRegistered = false;
                    else
                    {
                        // Hardware ID and decrypted value are compared case-insensitively.
                        if (hardwareID.ToLower() == regC.ToLower())
                            mRegistered = true;
                        else
                            mRegistered = false;
                    }
                 }
                catch
                {
                    mRegistered = false;
                }
            }

            // Not registered: a running trial gives Studio3, otherwise Studio, and the result is
            // false either way.
            if (!mRegistered)
            {
                //Check if still in trial mode
                if (ReadTrialDaysLeft() > 0)
                    productType = procRA.ProductType.Studio3;
                else
                    productType = procRA.ProductType.Studio;
               
                return false;
            }

            //Get the product type
            string studioDetails = localMachine.Read("studio-ss");
            // Decrypted with the stored activation value as the key. A missing value or any
            // failure leaves null, which counts as Studio below.
            string decryptedProductType = null;
            if (studioDetails != null)
            {
            
                    try
                    {
                        decryptedProductType = Encryption.Crypt(studioDetails, regC64, false);
                    }
                    catch
                    {
                        decryptedProductType = null;
                    }
            }

            if (decryptedProductType == procRA.ProductType.Studio3.ToString())
                productType = procRA.ProductType.Studio3;
            else
                productType = procRA.ProductType.Studio;

            // A registered Studio user with the Studio3 trial active and days left is switched to
            // Studio3 and flagged as an original user. That user is then reported as not
            // registered, so runs count as trial use until the days run out.
            if (mRegistered && productType == ProductType.Studio && Studio3TrialActive)
            {
                if (ReadTrialDaysLeft() > 0)//Still some trial left
                {
                    productType = ProductType.Studio3;
                    registeredOriginalUser = true;
                    mRegistered = false;
                }
            }

            return mRegistered;
        }

        public static void DrawWaterMark(Graphics bG, Size outputsize)
        {

            // One twelfth of the output height, in pixels, by integer division: 100 px gives 8,
            // not 8.33.
            float FONT_SIZE = outputsize.Height / 12;
            Font arialFont = new Font(FontFamily.GenericSansSerif, FONT_SIZE, FontStyle.Regular, GraphicsUnit.Pixel);
            float sHeight = arialFont.Height;

            StringFormat sf = new StringFormat();
            sf.Alignment = StringAlignment.Far;
            // The text is drawn twice, in boxes 2.5 line heights tall: right-aligned in a box
            // starting two lines plus 10 px above the bottom, then left-aligned at the top.
            bG.DrawString(AppBaseSettings.Branding.Brand.UnregisteredWatermarkText, arialFont, Brushes.Red, new System.Drawing.RectangleF(0, outputsize.Height - sHeight * 2 - 10, outputsize.Width, sHeight * 2.5f), sf);
            sf.Alignment = StringAlignment.Near;
            bG.DrawString(AppBaseSettings.Branding.Brand.UnregisteredWatermarkText, arialFont, Brushes.Red, new System.Drawing.RectangleF(0, 0, outputsize.Width, sHeight * 2.5f), sf);
            arialFont.Dispose();

        }
        /// <summary>
        /// Draws onto the given bitmap itself, changing it in place.
        /// </summary>
        public static void AddWaterMark(Bitmap orignal)
        {
            Graphics bG = Graphics.FromImage(orignal);
            DrawWaterMark(bG, orignal.Size);

        }

        /// <summary>
        /// Copies the credits image into a UMImageProcessor through its pixel buffer. The 24 passed
        /// matches the Format24bppRgb bitmap made by the other overload.
        /// </summary>
        public static void GetUnregisteredCredits(Size frameSize,out UMImageProcessor outUMImage)
        {
            outUMImage = new UMImageProcessor();
            Bitmap bTmp = (Bitmap)GetUnregisteredCredits(frameSize);

            System.Drawing.Imaging.BitmapData localData = bTmp.LockBits(
             new Rectangle(0, 0, bTmp.Width, bTmp.Height),
             System.Drawing.Imaging.ImageLockMode.ReadOnly, bTmp.PixelFormat);
            outUMImage.SetBuffer(localData.Scan0, bTmp.Width, bTmp.Height, 24);
            bTmp.UnlockBits(localData);
            bTmp.Dispose();
        }

        /// <summary>
        /// Stretches the branding image to frameSize in a 24-bit bitmap. Rotate180FlipX then
        /// amounts to a vertical flip. The caller owns the result.
        /// </summary>
        public static Image GetUnregisteredCredits(Size frameSize)
        {
            UMImageProcessor outUMImage = new UMImageProcessor();
            Bitmap bTmp = new Bitmap(frameSize.Width, frameSize.Height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            Graphics bg = Graphics.FromImage(bTmp);
            bg.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            bg.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;

            bg.DrawImage(AppBaseSettings.Branding.Brand.UnregisteredImage, 0, 0, bTmp.Width, bTmp.Height);

            bTmp.RotateFlip(RotateFlipType.Rotate180FlipX);

            return bTmp;
        }
    }
}
