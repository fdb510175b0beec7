/*
 * Adds validation metadata and a derived stock figure to product batches. The stock figure sums
 * the remaining stock on transfer items whose transfer is neither a load-out nor a draft. The
 * expression form can be used inside queries, and the compiled form runs over a batch already in
 * memory.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.ComponentModel.DataAnnotations;

namespace Belrivo.DAL
{
    [MetadataType(typeof(_ProductBatch))]
    public partial class ProductBatch
    {
        /// <summary>
        /// For example, items with remaining stock 5 on a transfer that is neither a draft nor a
        /// load-out, plus 3 on a draft transfer, give 5.
        /// </summary>
        public static Expression<Func<ProductBatch, int>> GetStockExpression =
           batch => batch.ClientTransferItems
               .Where(d => !d.ClientTransfer.IsLoadOut && !d.ClientTransfer.IsDraft)
               .Sum(d => d.RemainingStock);

        public static Func<ProductBatch, int> GetStock = GetStockExpression.Compile();

        private class _ProductBatch
        {
            /// <summary>
            /// These property names must match the generated columns, or their attributes do not
            /// apply.
            /// </summary>
            [Display(Name = "Batch number")]
            [Required, StringLength(50)]
            public object Number { get; set; }

            [Display(Name = "Initial stock")]
            [Range(0, 9999999)]
            public object InitialStock { get; set; }

            [Display(Name = "Date")]
            [DataType(DataType.Date)]
            public object Date { get; set; }

            [Display(Name = "Used by date")]
            [DataType(DataType.Date)]
            public object UsedByDate { get; set; }

            [Display(Name = "Product")]
            public object ProductId { get; set; }
        }

        private int? _Stock;

        public int Stock
        { 
            get
            {
                if (!_Stock.HasValue)
                {
                    // The value is computed once per instance and cached, so later changes to this
                    // batch's items are not reflected in Stock.
                    _Stock = GetStock(this);
                }

                return _Stock.Value;
            }
        }
    }
}
