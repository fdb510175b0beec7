/*
 * Extension methods on TemplateRepository, each returning the print template stored under one
 * fixed type key. The keys cover the headers, footers, check sheet bodies and other blocks of
 * load-in, load-out and packing slip printouts. Every method goes through GetByType, which takes
 * the first template Find returns for that key.
 */
using System.Linq;

namespace Belrivo.DAL
{
    /// <summary>
    /// The print templates, each stored under its own type. None returns null: with nothing
    /// stored, a new empty template of that type comes back, its ID still Guid.Empty until it is
    /// added.
    /// </summary>
    public static class TemplateRepositoryExtensions
    {
        private static Template GetByType(TemplateRepository repository, string type)
        {
            // Any further templates under the same key are ignored. The fallback is not added to
            // the repository, so edits to it are kept only if the caller adds it. Its Content is
            // an empty string, never null.
            return repository.Find(null, type).FirstOrDefault() ?? new Template { Type = type, Content = string.Empty };
        }

        public static Template GetLoadInPrintHeader(this TemplateRepository repository)
        {
            // Each key string has to match the Type stored in the table exactly. A misspelt key
            // yields an empty template, not an error.
            return GetByType(repository, "LoadInPrintHeader");
        }

        public static Template GetLoadInPrintFooter(this TemplateRepository repository)
        {
            return GetByType(repository, "LoadInPrintFooter");
        }

        public static Template GetLoadInPrintCheckSheetBody(this TemplateRepository repository)
        {
            return GetByType(repository, "LoadInPrintCheckSheetBody");
        }

        public static Template GetLoadOutPrintHeader(this TemplateRepository repository)
        {
            return GetByType(repository, "LoadOutPrintHeader");
        }

        public static Template GetLoadOutPrintFooter(this TemplateRepository repository)
        {
            return GetByType(repository, "LoadOutPrintFooter");
        }

        public static Template GetLoadOutPrintCheckSheetBody(this TemplateRepository repository)
        {
            return GetByType(repository, "LoadOutPrintCheckSheetBody");
        }

        public static Template GetPackingSlipPrintHeader(this TemplateRepository repository)
        {
            return GetByType(repository, "PackingSlipPrintHeader");
        }

        public static Template GetPackingSlipPrintFooter(this TemplateRepository repository)
        {
            return GetByType(repository, "PackingSlipPrintFooter");
        }

        public static Template GetPackingSlipPrintBody(this TemplateRepository repository)
        {
            return GetByType(repository, "PackingSlipPrintBody");
        }

        /// <summary>
        /// Common blocks 1 and 2 are separate keys, each stored and edited on its own.
        /// </summary>
        public static Template GetPackingSlipPrintCommonBlock1(this TemplateRepository repository)
        {
            return GetByType(repository, "PackingSlipPrintCommonBlock1");
        }

        public static Template GetPackingSlipPrintCommonBlock2(this TemplateRepository repository)
        {
            return GetByType(repository, "PackingSlipPrintCommonBlock2");
        }
    }
}
