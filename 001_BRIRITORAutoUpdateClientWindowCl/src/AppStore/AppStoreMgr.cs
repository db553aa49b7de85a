/*
 * Keeps pending updates in a list that init loads from UpdateCatalog.xml beside the executable and
 * save writes back with one XmlSerializer, and reads the installed product's LocalPath and last
 * UpdateID from the local-machine registry. Until save runs, additions and removals exist in
 * memory only.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;
using Microsoft.Win32;
using BRIRITOR.AutoUpdateClient.UpdateTracker;

namespace BRIRITOR.AutoUpdateClient.AppStore
{
    /// <summary>
    /// The catalog of updates waiting to be installed, kept in a file beside the program,
    /// and the installed product as its installer left it in the registry.
    /// </summary>
    public class AppStoreMgr
    {
        private const string PRODUCT_KEY = "SOFTWARE\\BRIRITOR\\";

        /// <summary>
        /// Built from Application.StartupPath, so the file stays beside the executable whatever the
        /// current directory is.
        /// </summary>
        private readonly string _CatalogFile = Application.StartupPath + "\\UpdateCatalog.xml";
        private readonly XmlSerializer _Serializer = new XmlSerializer(typeof(List<UpdateStatusEntity>));
        private List<UpdateStatusEntity> _Catalog = new List<UpdateStatusEntity>();

        public void init()
        {
            if (File.Exists(_CatalogFile))
            {
                using (StreamReader reader = new StreamReader(_CatalogFile))
                {
                    // The file's list replaces the current one; with no file the list stays empty.
                    _Catalog = (List<UpdateStatusEntity>)_Serializer.Deserialize(reader);
                }
            }
        }

        public void save()
        {
            using (StreamWriter writer = new StreamWriter(_CatalogFile))
            {
                _Serializer.Serialize(writer, _Catalog);
            }
        }

        public List<UpdateStatusEntity> GetCatalog()
        {
            // Gives the live list, so changes a caller makes through it change the catalog itself.
            return _Catalog;
        }

        public UpdateStatusEntity getItem(string updateID)
        {
            return _Catalog.Find(item => item.UpdateID == updateID);
        }

        public void addItem(UpdateStatusEntity item)
        {
            // There is no check for an existing UpdateID: adding one twice stores two entries, and
            // getItem then returns the first.
            _Catalog.Add(item);
        }

        public void deleteItem(string updateID)
        {
            _Catalog.RemoveAll(item => item.UpdateID == updateID);
        }

        public List<UpdateStatusEntity> GetProductInfoFromRegistry(string productCode)
        {
            List<UpdateStatusEntity> products = new List<UpdateStatusEntity>();

            // The result holds one entry, or none when the key SOFTWARE\BRIRITOR\<code> is
            // missing; a missing value reads as an empty string.
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(PRODUCT_KEY + productCode))
            {
                if (key != null)
                {
                    UpdateStatusEntity product = new UpdateStatusEntity();
                    product.ProductCode = productCode;
                    product.LocalPath = (string)key.GetValue("LocalPath", "");
                    product.UpdateID = (string)key.GetValue("UpdateID", "");
                    products.Add(product);
                }
            }

            return products;
        }
    }
}
