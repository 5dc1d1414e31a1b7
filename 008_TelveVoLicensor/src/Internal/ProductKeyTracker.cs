using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Threading;
using TelveVo.Licensor.Internal.API;
using TelveVo.Licensor.Utility;

namespace TelveVo.Licensor.Internal
{
    using ProductKeyMap = Dictionary<string, string>;

    /// <summary>
    /// Keeps the active product key per product name, as the license server reports it, and
    /// announces each key that is set.
    /// </summary>
    [Export(typeof(IProductKeyTracker))]
    internal class ProductKeyTracker : IProductKeyTracker
    {
        private readonly Object _activeProductKeysLock = new object();
        private readonly ProductKeyMap _activeProductKeys = new ProductKeyMap();
        /// <summary>
        /// The feature, and whether the key came from a network activation, are not kept.
        /// </summary>
        public virtual void NotifyActiveProductKeySet(string featureName, string featureVersion, string productName, string activeKey, bool isNetworkActivation)
        {
            var handler = ActiveProductKeySet;
            var ev = new ActiveProductKeySetEventArgs(productName, activeKey);

            // Keys with a null or empty product name are raised as an event but not stored, so
            // later Licensor instances will not see them.
            if (!string.IsNullOrEmpty(productName))
            {
                // store the key in case there are new instances of Licensor
                Monitor.Enter(_activeProductKeysLock);
                try
                {
                    _activeProductKeys[productName] = activeKey;
                }
                finally
                {
                    Monitor.Exit(_activeProductKeysLock);
                }
            }

            handler?.Invoke(this, ev);
        }

        /// <summary>
        /// Adds one entry per product to the destination and returns the number of entries
        /// copied.
        /// </summary>
        public virtual int CopyActiveProductKeysTo(IList<IActiveProductEntry> destination)
        {
            int result = 0;
            Monitor.Enter(_activeProductKeysLock);
            try
            {
                foreach (var item in _activeProductKeys)
                {
                    destination.Add(new ActiveProductEntry(item.Key, item.Value));

                    ++result;
                }
            }
            finally
            {
                Monitor.Exit(_activeProductKeysLock);
            }

            return result;
        }

        /// <summary>
        /// Server data comes back from the network license server, so a key in it is a network
        /// activation.
        /// </summary>
        public virtual void ProcessServerData(string featureName, string featureVersion, string serverData)
        {
            var decoder = new SfntStringFilter();

            var decodedData = decoder.DecodeStringMap(serverData);

            if (decodedData.ContainsKey("activeKey"))
            {
                var activeKey = decodedData["activeKey"];

                // A missing product name becomes empty. The key is then announced but not kept.
                var productName = decodedData.ContainsKey("product") ?
                    decodedData["product"] : string.Empty;

                NotifyActiveProductKeySet(featureName, featureVersion, productName, activeKey, true);
            }
        }
        public virtual event EventHandler<ActiveProductKeySetEventArgs> ActiveProductKeySet;

        private class ActiveProductEntry : IActiveProductEntry
        {
            public ActiveProductEntry(string productName, string activeKey)
            {
                ProductName = productName;
                ActiveKey = activeKey;
            }

            public string ProductName { get; }

            public string ActiveKey { get; }
        }
    }
}
