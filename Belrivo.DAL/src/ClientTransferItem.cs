/*
 * Adds computed stock figures to the mapped transfer item entity. SiblingItems collects the
 * non-draft items of the same product for the same client, sorted by transfer date and then code.
 * PrevClientTransferItem finds the item just before this one in that list, and Balance adds this
 * item's signed amount to that item's Balance, which gives a running total; the Global members do
 * the same across all clients. For load-in items, TransferInQuantity and TotalLoadOutQuantity sum
 * the related items and cache the result until ClearQuantityCache. Quantity and Unit changes on a
 * related item call ClearQuantityCache on its main item, and RefreshRemainingStock writes the
 * result into the stored column.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Obtanix.Data;
using Obtanix.Common;

namespace Belrivo.DAL
{
    [MetadataType(typeof(_ClientTransferItem))]
    public partial class ClientTransferItem
    {
        /// <summary>
        /// Gives Quantity and Reference their display names and caps Reference at 100 characters
        /// for validation, which matches the NVarChar(100) column.
        /// </summary>
        class _ClientTransferItem
        {
            [Display(Name = "Quantity")]
            public object Quantity { get; set; }
            [Display(Name = "Reference")]
            [StringLength(100)]
            public object Reference { get; set; }
        }
        /// <summary>
        /// Cached per instance and never reset here, so after the first read this instance does not
        /// see later changes to other items.
        /// </summary>
        private ClientTransferItem[] _SiblingItems;
        public string SiblingItemsCacheKey
        {
            get
            {
                // The key is built from ID, so each item reads its own entry, but one computation
                // writes the same array under every sibling's key.
                return $"{ID}/SiblingItems";
            }
        }
        public ClientTransferItem[] SiblingItems
        {
            get
            {
                if (this._SiblingItems == null)
                {
                    // An entry may already be here from a sibling's computation made in the last
                    // five seconds.
                    this._SiblingItems = System.Runtime.Caching.MemoryCache.Default[this.SiblingItemsCacheKey] as ClientTransferItem[];
                    if (this._SiblingItems == null)
                    {
                        // Goes from this item's product to all its batches and their items, then
                        // keeps non-draft items of the same client; ordering by Code after Date
                        // gives a fixed order for transfers on the same date.
                        this._SiblingItems = this.ProductBatch.Product.ProductBatchs.SelectMany(d => d.ClientTransferItems)
                        .Where(d => d.ClientTransfer.ClientId == this.ClientTransfer.ClientId
                            && !d.ClientTransfer.IsDraft
                        ).OrderBy(d => d.ClientTransfer.Date)
                            .ThenBy(d => d.ClientTransfer.Code)
                        .ToArray();
                        // Puts the shared array under each sibling's key for five seconds so that
                        // siblings read soon after skip the query; MemoryCache.Add leaves an
                        // existing entry in place rather than replacing it.
                        foreach (var item in this._SiblingItems)
                            System.Runtime.Caching.MemoryCache.Default.Add(item.SiblingItemsCacheKey, this._SiblingItems, DateTime.UtcNow.AddSeconds(5));
                    }
                }
                return this._SiblingItems;
            }
        }
        private ClientTransferItem _PrevClientTransferItem;
        public ClientTransferItem PrevClientTransferItem
        {
            get
            {
                if (this._PrevClientTransferItem == null)
                {
                    // A draft item is filtered out of SiblingItems, so IndexOf returns -1 for it
                    // and no predecessor is set.
                    var idx = this.SiblingItems.Select(d => d.ID).ToList().IndexOf(this.ID);
                    // Index 0 is the earliest item and has no predecessor; a null result is not
                    // cached, so the lookup runs again on each read.
                    if (idx > 0)
                    {
                        this._PrevClientTransferItem = this.SiblingItems.ElementAtOrDefault(idx - 1);
                    }
                }
                return this._PrevClientTransferItem;
            }
        }

        private int? _Balance;
        public int Balance
        {
            get
            {
                if (!this._Balance.HasValue)
                {
                    // Drafts add 0, load-outs subtract and load-ins add Quantity times Unit; for
                    // example, a previous balance of 10 and a load-out of 2 × 3 gives 10 − 6 = 4.
                    // The recursion walks back through every predecessor, and each one caches its
                    // own _Balance.
                    if (PrevClientTransferItem == null)
                        this._Balance = (this.ClientTransfer.IsDraft ? 0 : (this.ClientTransfer.IsLoadOut ? -1 : 1) * this.Quantity * this.Unit);
                    else
                        this._Balance = PrevClientTransferItem.Balance + (this.ClientTransfer.IsDraft ? 0 : (this.ClientTransfer.IsLoadOut ? -1 : 1) * this.Quantity * this.Unit);
                }
                return this._Balance.Value;
            }
        }

        #region Global Calc
        /// <summary>
        /// Mirrors the per-client members above, but includes every client's non-draft items for
        /// the product.
        /// </summary>
        private ClientTransferItem[] _GlobalSiblingItems;
        public string GlobalSiblingItemsCacheKey
        {
            get
            {
                return $"{ID}/GlobalSiblingItems";
            }
        }
        public ClientTransferItem[] GlobalSiblingItems
        {
            get
            {
                if (this._GlobalSiblingItems == null)
                {
                    this._GlobalSiblingItems = System.Runtime.Caching.MemoryCache.Default[this.GlobalSiblingItemsCacheKey] as ClientTransferItem[];
                    if (this._GlobalSiblingItems == null)
                    {
                        // Same query as SiblingItems without the client filter.
                        this._GlobalSiblingItems = this.ProductBatch.Product.ProductBatchs.SelectMany(d => d.ClientTransferItems)
                        .Where(d => !d.ClientTransfer.IsDraft
                        ).OrderBy(d => d.ClientTransfer.Date)
                            .ThenBy(d => d.ClientTransfer.Code)
                        .ToArray();
                        foreach (var item in this._GlobalSiblingItems)
                            System.Runtime.Caching.MemoryCache.Default.Add(item.GlobalSiblingItemsCacheKey, this._GlobalSiblingItems, DateTime.UtcNow.AddSeconds(5));
                    }
                }
                return this._GlobalSiblingItems;
            }
        }
        private ClientTransferItem _GlobalPrevClientTransferItem;
        public ClientTransferItem GlobalPrevClientTransferItem
        {
            get
            {
                if (this._GlobalPrevClientTransferItem == null)
                {
                    // Returns -1 for draft items, which leaves GlobalPrevClientTransferItem null.
                    var idx = this.GlobalSiblingItems.Select(d => d.ID).ToList().IndexOf(this.ID);
                    if (idx > 0)
                    {
                        this._GlobalPrevClientTransferItem = this.GlobalSiblingItems.ElementAtOrDefault(idx - 1);
                    }
                }
                return this._GlobalPrevClientTransferItem;

            }
        }

        private int? _GlobalBalance;
        public int GlobalBalance
        {
            get
            {
                if (!this._GlobalBalance.HasValue)
                {
                    // Same signed-quantity rule as Balance, chained through the global
                    // predecessor.
                    if (GlobalPrevClientTransferItem == null)
                        this._GlobalBalance = (this.ClientTransfer.IsDraft ? 0 : (this.ClientTransfer.IsLoadOut ? -1 : 1) * this.Quantity * this.Unit);
                    else
                        this._GlobalBalance = GlobalPrevClientTransferItem.GlobalBalance + (this.ClientTransfer.IsDraft ? 0 : (this.ClientTransfer.IsLoadOut ? -1 : 1) * this.Quantity * this.Unit);
                }
                return this._GlobalBalance.Value;
            }
        }
        #endregion

        /// <summary>
        /// For a load-in this is its own Quantity × Unit plus stock moved in through related items,
        /// for example 5 × 2 + 4 = 14; a load-out gives 0.
        /// </summary>
        public int TotalLoadInQuantity
        {
            get
            {
                if (!this.ClientTransfer.IsLoadOut)
                    return this.Quantity * this.Unit + this.TransferInQuantity;
                return 0;
            }
        }
        private int? _TransferInQuantity;
        public int TransferInQuantity
        {
            get
            {
                if (!this.ClientTransfer.IsLoadOut)
                {
                    if (!this._TransferInQuantity.HasValue)
                    {
                        // Counts related load-in items that have a TransferFromId; unlike the
                        // load-out sum, drafts are not excluded.
                        this._TransferInQuantity = this.RelatedTransferItems
                            .Where(d=>!d.ClientTransfer.IsLoadOut && d.ClientTransfer.TransferFromId != null)
                            .Sum(d => d.Quantity * d.Unit);
                    }
                    return this._TransferInQuantity.GetValueOrDefault();
                }
                return 0;
            }
        }

        /// <summary>
        /// Clears the caches first so that both totals are summed again from the current related
        /// items; a load-out item always stores 0.
        /// </summary>
        public void RefreshRemainingStock()
        {
            this.ClearQuantityCache();
            this.RemainingStock = (this.ClientTransfer.IsLoadOut ? 0 : (this.TotalLoadInQuantity - this.TotalLoadOutQuantity));
        }

        private int? _TotalLoadOutQuantity;
        public int TotalLoadOutQuantity
        {
            get
            {
                if (!this.ClientTransfer.IsLoadOut)
                {
                    if (!this._TotalLoadOutQuantity.HasValue)
                    {
                        // Only non-draft load-out items reduce the remaining stock.
                        this._TotalLoadOutQuantity = this.RelatedTransferItems
                            .Where(d => d.ClientTransfer.IsLoadOut && !d.ClientTransfer.IsDraft)
                            .Sum(d => d.Quantity * d.Unit);
                    }
                    return this._TotalLoadOutQuantity.GetValueOrDefault();
                }
                // For a load-out item the total is just its own Quantity × Unit.
                return this.Quantity * this.Unit;
            }
        }

        /// <summary>
        /// Called when a related item's Quantity or Unit changes; Balance caches are not cleared
        /// here.
        /// </summary>
        internal void ClearQuantityCache()
        {
            this._TotalLoadOutQuantity = null;
            this._TransferInQuantity = null;
        }
        /// <summary>
        /// Runs from the BatchId setter after the new value is stored and pushes it to each related
        /// item; their setters throw ForeignKeyReferenceAlreadyHasValueException if their
        /// ProductBatch is already loaded or assigned.
        /// </summary>
        private void OnBatchIdChanged()
        {
            foreach (ClientTransferItem item in RelatedTransferItems)
            {
                item.BatchId = this.BatchId;
            }
        }

        /// <summary>
        /// Marks the main item's totals stale so that its next RefreshRemainingStock picks up the
        /// new quantity.
        /// </summary>
        private void OnQuantityChanged()
        {
            if (this.MainTransferItem != null)
            {
                this.MainTransferItem.ClearQuantityCache();
            }
        }

        partial void OnUnitChanged()
        {
            if (this.MainTransferItem != null)
            {
                this.MainTransferItem.ClearQuantityCache();
            }
        }
    }
}
