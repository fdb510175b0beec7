/*
 * Identity user that also records the ClientId of its owning client. A nested metadata class adds
 * display names, required rules and an editor hint.
 */
using Microsoft.AspNet.Identity.EntityFramework;
using System;
using System.ComponentModel.DataAnnotations;

namespace Belrivo.ClientSystem.Models
{
    [MetadataType(typeof(_ClientAccount))]
    public class ClientAccount : IdentityUser
    {
        public Guid ClientId { get; set; }

        /// <summary>
        /// Its properties are matched to ClientAccount members by name, so their object type is not
        /// used.
        /// </summary>
        private class _ClientAccount
        {
            [Display(Name = "User Name")]
            [Required]
            public object UserName { get; set; }

            [Display(Name = "Client")]
            [UIHint("ClientSelectList")]
            [Required]
            public object ClientId { get; set; }
        }
    }
}
