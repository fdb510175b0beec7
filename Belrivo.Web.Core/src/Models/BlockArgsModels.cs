using System;
using Belrivo.DAL;
using Obtanix.Web.Mvc;

namespace Belrivo.Web.Models
{
    /// <summary>
    /// ListBlockArgs and FieldListBlockArgs add nothing to BlockArgs. They only give each block its
    /// own argument type.
    /// </summary>
    public class ListBlockArgs : BlockArgs
    {
    }

    public class FieldListBlockArgs : BlockArgs
    {
    }

    /// <summary>
    /// The block of one element of type T, found by its id.
    /// </summary>
    public class FieldBlockArgs<T> : BlockArgs
    {
        public Guid Id { get; set; }

        public T Element { get; set; }
    }

    public class LoadInBlockArgs : BlockArgs
    {
        public Guid Id { get; set; }

        public ClientTransfer LoadIn { get; set; }

        /// <summary>
        /// Nullable, so a load-in block can be built without a client.
        /// </summary>
        public Guid? ClientId { get; set; }

        public Client Client { get; set; }
    }

    public class ProductBlockArgs : BlockArgs
    {
        public Guid Id { get; set; }

        public Product Product { get; set; }
    }

    public class TransferItemBlockArgs : BlockArgs
    {
        public Guid Id { get; set; }

        public ClientTransferItem Element { get; set; }
    }
}
