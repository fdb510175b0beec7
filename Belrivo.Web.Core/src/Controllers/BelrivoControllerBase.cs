/*
 * Gives MVC controllers a shared base that creates one data context per controller instance, on
 * first use, and hands that same context to every repository property, so all repositories used in
 * a request share it. The context is disposed with the controller, but only if something created
 * it. The base also merges user messages into ViewBag.Messages and records errors in the log and
 * in ModelState.
 */
using System;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Web.Mvc;
using System.Web.Routing;
using Belrivo.Configuration;
using Belrivo.DAL;
using Belrivo.Helpers;
using Obtanix.Configuration;
using Belrivo.Web.Models;
using Obtanix.Web.Mvc;
using System.Collections.Generic;

namespace Belrivo.Web.Controllers
{
    public abstract class BelrivoControllerBase : ObtanixControllerBase
    {

        #region Fields

        /// <summary>
        /// Stays null until DB is first read; Dispose checks it directly, so reading DB there would
        /// create a context just to dispose it.
        /// </summary>
        private BelrivoDataContext _DB;
        private ShippingParcelRepository _ShippingParcelRepository;
        private SupplierRepository _SupplierRepository;
        private ClientRepository _ClientRepository;
        private ProductRepository _ProductRepository;
        private ClientTransferRepository _ClientTransferRepository;
        private ClientTransferItemRepository _ClientTransferItemRepository;
        private ClientProductRepository _ClientProductRepository;
        private ProductBatchRepository _ProductBatchRepository;
        private PackingSlipRepository _PackingSlipRepository;
        private TemplateRepository _TemplateRepository;

        #endregion

        public BelrivoConfig Config => BelrivoConfig.Current;
        public BelrivoDataContext DB => _DB ?? (_DB = DbHelper.GetNewDB());

        /// <summary>
        /// Each repository is built on first access over the shared DB, so changes made through
        /// different repositories go into one context.
        /// </summary>
        public ShippingParcelRepository ShippingParcelRepository => _ShippingParcelRepository ?? (_ShippingParcelRepository = new ShippingParcelRepository(DB));

        public SupplierRepository SupplierRepository => _SupplierRepository ?? (_SupplierRepository = new SupplierRepository(DB));

        public ClientRepository ClientRepository => _ClientRepository ?? (_ClientRepository = new ClientRepository(DB));

        public ProductRepository ProductRepository => _ProductRepository ?? (_ProductRepository = new ProductRepository(DB));

        public ClientTransferRepository ClientTransferRepository => _ClientTransferRepository ?? (_ClientTransferRepository = new ClientTransferRepository(DB));

        public ClientTransferItemRepository ClientTransferItemRepository => _ClientTransferItemRepository ?? (_ClientTransferItemRepository = new ClientTransferItemRepository(DB));

        public ClientProductRepository ClientProductRepository => _ClientProductRepository ?? (_ClientProductRepository = new ClientProductRepository(DB));

        public ProductBatchRepository ProductBatchRepository => _ProductBatchRepository ?? (_ProductBatchRepository = new ProductBatchRepository(DB));
        
        public PackingSlipRepository PackingSlipRepository => _PackingSlipRepository ?? (_PackingSlipRepository = new PackingSlipRepository(DB));
        public TemplateRepository TemplateRepository => _TemplateRepository ?? (_TemplateRepository = new TemplateRepository(DB));

        protected override void Dispose(bool disposing)
        {
            // Only the context is disposed here; the repositories hold a reference to it and are
            // not disposed separately.
            if (disposing && _DB != null)
            {
                _DB.Dispose();
            }
            base.Dispose(disposing);
        }

        protected override void Initialize(RequestContext requestContext)
        {
            // Any failure while reading the response stream is swallowed, so capturing it never
            // stops the controller from initializing.
            try
            {
                // The stream is saved before base.Initialize runs, so views can reach it even if
                // the response output is replaced later.
                ViewBag.OriginalResponseOutputStream = requestContext.HttpContext.Response.OutputStream;
            }
            catch (Exception)
            {
            }
            base.Initialize(requestContext);
        }

        /// <summary>
        /// Shows the exception message as an error with an empty title.
        /// </summary>
        protected void ShowMessage(Exception ex)
        {
            ShowMessage(ex.Message,MessageType.error,"");
        } 
        protected void ShowMessage(string message, MessageType type = MessageType.success,string title="")
        {
            // A null or empty message adds nothing.
            if (!string.IsNullOrEmpty(message))
                ShowMessage(new MessageInfo { Message = message, Type = type,Title = title});
        }

        protected void ShowMessage(params MessageInfo[] messages)
        {
            if (messages == null || messages.Length == 0) return;
            // If ViewBag.Messages holds something other than an IEnumerable<MessageInfo>, the cast
            // gives null and it is replaced.
            var oldMessages = (ViewBag.Messages as IEnumerable<MessageInfo>) ?? new MessageInfo[0];
            // Union drops duplicates by MessageInfo equality. For example, existing [A] plus new
            // [A, B] gives [A, B]. The result is a lazy sequence over both collections.
            ViewBag.Messages = oldMessages.Union( messages.Except(oldMessages));
        }
        protected void HandleError(Exception ex)
        {
            // Only wrapped exceptions are logged, and the log gets the innermost one; a plain
            // exception goes only to ModelState.
            if (ex.InnerException != null)
            {
                Belrivo.Web.Helpers.Logger.Log(ex.GetBaseException());
            }
            // The model error is keyed by ex.Source, the name of the assembly or application that
            // threw the exception.
            ModelState.AddModelError(ex.Source, ex.Message);
        }
    }
}
