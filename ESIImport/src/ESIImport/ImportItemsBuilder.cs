/*
 * Turns parsed EtherCATInfo entries into a flat list of import items, one per device and one per
 * module, each with vendor and product names, ids and 16x14 icons. BuildImportItems first fills
 * the static caches from the whole input. A vendor name or image, or a product image keyed by
 * vendor Id and product code or module ident, found in one entry can then serve another entry that
 * lacks it. The method then walks the entries again and resolves each name and image, with cached
 * values taking priority. The result list is created synchronously on the main window's
 * dispatcher, and items are appended to it through queued BeginInvoke calls.
 */
using RennoLix.KINGSTAR.AppCore;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using ESIParser;
using System.Globalization;
using DeviceType = ESIParser.DeviceType;

namespace ESIImport
{
    public class ImportItemsBuilder
    {
        /// <summary>
        /// Maps vendor Id to name. The first non-empty name seen for an Id is kept until
        /// ClearDictionaries runs.
        /// </summary>
        public static Dictionary<uint, string> VendorNameDict = new Dictionary<uint, string>();

        /// <summary>
        /// Maps vendor Id to a converted image string. It holds only non-empty conversions, and the
        /// first one stored for an Id is kept.
        /// </summary>
        public static Dictionary<uint, string> VendorImageDict = new Dictionary<uint, string>();

        /// <summary>
        /// Keyed by vendor Id and product code, so all revisions of a device share one image.
        /// </summary>
        public static Dictionary<DeviceLookUp, string> DeviceImageDict = new Dictionary<DeviceLookUp, string>();

        /// <summary>
        /// Keyed by vendor Id and module ident.
        /// </summary>
        public static Dictionary<DeviceLookUp, string> ModuleImageDict = new Dictionary<DeviceLookUp, string>();

        private static readonly StringToPngFilePathConverter ImageConverter = new StringToPngFilePathConverter();

        /// <summary>
        /// The input is enumerated twice, and entries without a vendor are skipped both times.
        /// Because each item is added through BeginInvoke, the returned list may still be filling
        /// while the dispatcher works through the queued adds.
        /// </summary>
        public static List<ImportItem> BuildImportItems(IEnumerable<EtherCATInfo> importList)
        {
            BuildDictionaries(importList);

            List<ImportItem> impItemList = null;
            // Invoke blocks until the UI thread has created the list, so the list exists before
            // any add is queued.
            MainWindow._this.Dispatcher.Invoke(() => { impItemList = new List<ImportItem>(); });

            foreach (var ecatInfo in importList)
            {
                var vendor = ecatInfo.Vendor;
                if (vendor != null)
                {
                    LoadVendorInfo(vendor, out var vendorName, out var vendorImage);

                    if (ecatInfo.Descriptions != null)
                    {
                        var description = ecatInfo.Descriptions;
                        if (description.Devices != null)
                        {
                            BuildImportistDevices(impItemList, vendorName, vendorImage, vendor, description);
                        }

                        if (description.Modules != null)
                        {
                            BuildImportListModules(impItemList, vendorName, vendorImage, vendor, description);
                        }
                    }

                }

            }
            return impItemList;
        }

        /// <summary>
        /// The build step only adds missing keys, so entries from an earlier import stay in effect
        /// until this method is called.
        /// </summary>
        public static void ClearDictionaries()
        {
            VendorNameDict.Clear();
            VendorImageDict.Clear();
            DeviceImageDict.Clear();
            ModuleImageDict.Clear();
        }
        private static void BuildImportistDevices(List<ImportItem> impItemList, string vendorName, string vendorImage, VendorType vendor, Description description)
        {
            var deviceList = description.Devices.Device;
            if (deviceList != null)
            {

                foreach (var device in deviceList)
                {
                    AddDeviceItem(impItemList, vendorName, vendorImage, vendor, device);

                    // Pauses the building thread for 2 ms per device, so 500 devices add at least
                    // one second.
                    Thread.Sleep(2);
                }
            }
        }


        private static void AddDeviceItem(List<ImportItem> impItemList, string vendorName, string vendorImage, VendorType vendor, DeviceType device)
        {
            // The name and image are resolved on the calling thread, and only the list add runs on
            // the UI thread.
            LoadDeviceInfo(vendor, device, out var deviceImage, out var deviceName);

            //remaining tasks to be done by UI thread
            MainWindow._this.Dispatcher.BeginInvoke((System.Action)(() =>
            {
                // ItemType 1 marks a device, and Tag holds the parsed device object.
                impItemList.Add(new ImportItem
                {
                    Tag = device,
                    ItemType = 1,
                    VendorName = vendorName,
                    ProductName = deviceName,
                    Revision = device.Type.RevisionNo,
                    VendorId = vendor.Id,
                    ProductId = device.Type.ProductCode,
                    VendorImage = vendorImage,
                    DeviceImage = deviceImage
                });

            }));
        }

        private static void BuildImportListModules(List<ImportItem> impItemList, string vendorName, string vendorImage, VendorType vendor, Description description)
        {
            var moduleList = description.Modules.Module;
            if (moduleList != null)
            {
                foreach (var module in moduleList)
                {
                    LoadModuleInfo(vendor, module, out var moduleImage, out var moduleName);

                    //remaining tasks to be done by UI thread
                    MainWindow._this.Dispatcher.BeginInvoke((System.Action)(() =>
                    {
                        // ItemType 2 marks a module. Modules have no revision, so Revision is 0
                        // and ProductId holds the module ident.
                        impItemList.Add(new ImportItem
                        {
                            Tag = module,
                            ItemType = 2,
                            VendorName = vendorName,
                            ProductName = moduleName,
                            Revision = 0,
                            VendorId = vendor.Id,
                            ProductId = module.Type.ModuleIdent,
                            VendorImage = vendorImage,
                            DeviceImage = moduleImage
                        });
                    }));

                    Thread.Sleep(2);
                }
            }
        }

        private static void LoadVendorInfo(VendorType vendor, out string vendorName, out string vendorImage)
        {
            // Starts with the entry's own name and replaces it with the cached name when the Id is
            // known, so the first non-empty name for a vendor applies to all of that vendor's
            // entries.
            vendorName = vendor.Name;
            if (VendorNameDict.ContainsKey(vendor.Id))
            {
                VendorNameDict.TryGetValue(vendor.Id, out vendorName);
            }
            //load vendor image
            vendorImage = (string)ImageConverter.Convert(vendor.ImageData16x14, typeof(string), null, CultureInfo.CurrentCulture);
            // The entry's own image is converted first and then replaced by any cached image, so
            // an entry without an icon can still show one found in another entry.
            if (VendorImageDict.ContainsKey(vendor.Id))
            {
                VendorImageDict.TryGetValue(vendor.Id, out vendorImage);
            }
        }

        private static void LoadDeviceInfo(VendorType vendor, DeviceType device, out string deviceimage, out string deviceName)
        {
            var deviceLookup = new DeviceLookUp(vendor.Id, device.Type.ProductCode);
            deviceName = device.Name;
            deviceimage = (string)ImageConverter.Convert(device.ImageData16x14, typeof(string), null, CultureInfo.CurrentCulture);
            // A cached image wins here, and that includes a group image found during
            // BuildDictionaries.
            if (DeviceImageDict.ContainsKey(deviceLookup))
            {
                DeviceImageDict.TryGetValue(deviceLookup, out deviceimage);
            }
        }

        private static void LoadModuleInfo(VendorType vendor, ModuleType module, out string moduleImage, out string moduleName)
        {
            moduleName = module.Name;
            var moduleLookup = new DeviceLookUp(vendor.Id, module.Type.ModuleIdent);
            moduleImage = (string)ImageConverter.Convert(module.ImageData16x14, typeof(string), null, CultureInfo.CurrentCulture);
            if (ModuleImageDict.ContainsKey(moduleLookup))
            {
                ModuleImageDict.TryGetValue(moduleLookup, out moduleImage);
            }
        }

        /// <summary>
        /// Groups come only from the same entry as the devices and modules, so group images never
        /// carry across entries. A missing Groups section passes null.
        /// </summary>
        private static void BuildDictionaries(IEnumerable<EtherCATInfo> ecatInfos)
        {
            foreach (var info in ecatInfos)
            {
                var vendor = info.Vendor;
                if (vendor != null)
                {
                    AddToVendorDictionaries(vendor);
                    if (info.Descriptions != null)
                    {
                        IEnumerable<GroupType> groups = null;
                        if (info.Descriptions.Groups != null)
                        {
                            groups = info.Descriptions.Groups.Group;
                        }
                        if (info.Descriptions.Devices != null)
                        {
                            var devices = info.Descriptions.Devices.Device;
                            if (devices != null)
                            {
                                BuildDeviceDictionaries(vendor, groups, devices);
                            }
                        }

                        if (info.Descriptions.Modules != null)
                        {
                            var modules = info.Descriptions.Modules.Module;
                            if (modules != null)
                            {
                                BuildModuleDictionaries(vendor, groups, modules);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Tries the device's own image first. If that is empty, it takes the first group whose
        /// Type equals the device's GroupType and has image data. Otherwise it returns null.
        /// Example: a device with no image and GroupType "X" gets group X's image.
        /// </summary>
        private static string LookUpDeviceGroupImage(IEnumerable<GroupType> groups, DeviceType device)
        {
            var moduleImage =
                (string)ImageConverter.Convert(device.ImageData16x14, typeof(string), null, CultureInfo.CurrentCulture);
            if (!string.IsNullOrEmpty(moduleImage))
            {
                return moduleImage;
            }

            if (groups == null)
            {
                return null;
            }

            var groupImage = groups.Where(mygroup =>
                mygroup.Type == device.GroupType && mygroup.ImageData16x14 != null);

            return groupImage.Count() > 0
                ? (string)ImageConverter.Convert(groupImage.First().ImageData16x14, typeof(string), null,
                    CultureInfo.CurrentCulture)
                : null;
        }
        private static string LookUpModuleGroupImage(IEnumerable<GroupType> groups, ModuleType module)
        {
            var moduleImage =
                (string)ImageConverter.Convert(module.ImageData16x14, typeof(string), null, CultureInfo.CurrentCulture);
            if (!string.IsNullOrEmpty(moduleImage))
            {
                return moduleImage;
            }

            if (groups == null)
            {
                return null;
            }

            // Modules are matched by comparing their Type.Type value with the group's Type.
            var groupImage = groups.Where(mygroup =>
                mygroup.Type == module.Type.Type && mygroup.ImageData16x14 != null);

            return groupImage.Count() > 0
                ? (string)ImageConverter.Convert(groupImage.First().ImageData16x14, typeof(string), null,
                    CultureInfo.CurrentCulture)
                : null;
        }
        private static void BuildDeviceDictionaries(VendorType vendor, IEnumerable<GroupType> groups,
            IEnumerable<DeviceType> devices)
        {
            foreach (var device in devices)
            {
                var lookup = new DeviceLookUp(vendor.Id, device.Type.ProductCode);
                // An existing key is never looked up again, so the first entry that supplies an
                // image for a vendor and product code keeps it.
                if (!DeviceImageDict.ContainsKey(lookup))
                {
                    var image = LookUpDeviceGroupImage(groups, device);
                    // Null or empty images are not stored, which leaves the key free for a later
                    // entry to supply an image.
                    if (!string.IsNullOrEmpty(image))
                    {
                        DeviceImageDict.Add(lookup, image);

                    }
                }

            }
        }

        private static void BuildModuleDictionaries(VendorType vendor, IEnumerable<GroupType> groups,
            IEnumerable<ModuleType> modules)
        {
            foreach (var module in modules)
            {
                var lookup = new DeviceLookUp(vendor.Id, module.Type.ModuleIdent);
                if (!ModuleImageDict.ContainsKey(lookup))
                {
                    var image = LookUpModuleGroupImage(groups, module);
                    if (!string.IsNullOrEmpty(image))
                    {
                        ModuleImageDict.Add(lookup, image);

                    }
                }

            }
        }

        private static void AddToVendorDictionaries(VendorType vendor)
        {
            // Empty names are never cached, so a later entry for the same vendor can still supply
            // the name.
            if (!VendorNameDict.ContainsKey(vendor.Id) && !string.IsNullOrEmpty(vendor.Name))
            {
                VendorNameDict.Add(vendor.Id, vendor.Name);
            }

            if (!VendorImageDict.ContainsKey(vendor.Id))
            {
                //load vendor image
                var image = (string)ImageConverter.Convert(vendor.ImageData16x14, typeof(string), null,
                    CultureInfo.CurrentCulture);
                if (!string.IsNullOrEmpty(image))
                {
                    VendorImageDict.Add(vendor.Id, image);
                }
            }
        }

    }
}
