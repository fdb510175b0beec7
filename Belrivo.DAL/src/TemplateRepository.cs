/*
 * Builds queries for templates over the data context passed to the constructor. Get finds a
 * template by nullable id. Find filters by type. Update confirms the stored row exists and then
 * attaches the edited object against it.
 */
using Obtanix.Data;
using System;
using System.Data.Linq;
using System.Linq;
using Obtanix.Localization;

namespace Belrivo.DAL
{
    /// <summary>
    /// 模版档仓储
    /// </summary>
    public class TemplateRepository : RepositoryBase<Template>
    {
        public TemplateRepository(BelrivoDataContext db)
             : base(db)
        {
        }

        public Template Get(Guid? id)
        {
            if (id == null)
                return null;
            return Get(d => d.ID == id);
        }


        /// <summary>
        /// Both filters test Type: type needs an exact match and keyword a substring. For example,
        /// type "A" with keyword "B" returns nothing.
        /// </summary>
        public IQueryable<Template> Find(string keyword = null , string type = null)
        {
            var datas = GetAll();
            if (!string.IsNullOrEmpty(type))
                datas = datas.Where(d => d.Type == type);
            if (!string.IsNullOrEmpty(keyword))
                datas = datas.Where(d => d.Type.Contains(keyword));
            return datas;
        }


        public override void Update(Template obj)
        {
            CheckArg(obj, "obj");
            var org = Get(obj.ID);
            // A missing row raises an ArgumentException naming "Template".
            if (org == null)
                throw new ArgumentException(string.Format(OperatorRes.NotFindEditingObj, "Template"));
            try
            {
                Table.Attach(obj, org);
            }
            catch (InvalidOperationException)
            {
                // On InvalidOperationException, conflicts are resolved with KeepChanges.
                DB.ChangeConflicts.ResolveAll(RefreshMode.KeepChanges);
            }
        }




    }
}
