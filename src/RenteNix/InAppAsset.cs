/*
 * Registers the serialized list of in-app product ids with the Soomla store. Init wraps each id in
 * a single-use virtual good bought through the market, then passes the goods and a version number
 * to SoomlaStore.Initialize through SoomlaStoreAssets.
 */
using System.Collections.Generic;
using UnityEngine;
using SolvoTix;
using Soomla.Store;

namespace RenteNix {
    [CAssetPath("InAppAsset")]
    public class InAppAsset : CScriptableSingleton<InAppAsset> {
        [SerializeField]
        private List<string> inAppProducts;
        [SerializeField]
        private int inAppProductsVersion = 17;

        public void Init() {
            SingleUseVG[] inAppItems = new SingleUseVG[inAppProducts.Count];
            for (int i = 0; i < inAppItems.Length; i++) {
                // Each product id serves as the good's name, description, item id and market
                // product id, with a price value of 1.
                inAppItems[i] = new SingleUseVG(inAppProducts[i], inAppProducts[i], inAppProducts[i], new PurchaseWithMarket(inAppProducts[i], 1));
            }
            SoomlaStore.Initialize(new SoomlaStoreAssets(inAppProductsVersion, inAppItems));
        }
    }

    /// <summary>
    /// Exposes only the goods and version, because the other catalog getters return empty arrays,
    /// so the store gets no currencies, packs or categories.
    /// </summary>
    public sealed class SoomlaStoreAssets : IStoreAssets {
        private VirtualGood[] _inAppItems;
        private int _version;

        public SoomlaStoreAssets(int version, VirtualGood[] inAppItems) {
            _inAppItems = inAppItems;
            _version = version;
        }

        public VirtualGood[] GetGoods() {
            return _inAppItems;
        }

        public int GetVersion() {
            return _version;
        }

        // Currency:
        public VirtualCurrency[] GetCurrencies() {
            return new VirtualCurrency[0];
        }

        // Currency packs:
        public VirtualCurrencyPack[] GetCurrencyPacks() {
            return new VirtualCurrencyPack[0];
        }

        // Virtual categories:
        public VirtualCategory[] GetCategories() {
            return new VirtualCategory[0];
        }
    }
}
