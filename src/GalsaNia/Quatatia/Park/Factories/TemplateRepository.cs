/*
 * Keeps templates in memory and looks them up by id or by construction plan id with linear scans.
 * The list stays null until SetTemplates is called, and every lookup iterates it, so SetTemplates
 * must run before any lookup.
 */
using GalsaNia.Quatatia.ValueObjects;
using System.Collections.Generic;
using System.Linq;

namespace GalsaNia.Quatatia.Park.Factories
{
    public class TemplateRepository<TTemplate> where TTemplate : VOParkObjectTemplate
    {
        protected List<TTemplate> templates;

        public TemplateRepository()
        {
        }

        /// <summary>
        /// Returns the first template whose id matches, or null.
        /// </summary>
        public TTemplate GetTemplate(string id)
        {
            foreach (var template in templates)
            {
                if (template.id == id)
                {
                    return template;
                }
            }

            return null;
        }

        public IEnumerable<TTemplate> GetTemplates()
        {
            return templates;
        }

        /// <summary>
        /// Matches on id just as GetTemplate does, not on a separate name field.
        /// </summary>
        public TTemplate GetTemplateByName(string name)
        {
            return templates.FirstOrDefault(each => each.id == name);
        }

        /// <summary>
        /// Returns the first template whose construction_plan_id matches, or null; duplicates after
        /// the first are not reachable.
        /// </summary>
        public TTemplate GetTemplateByPlanID(string planID)
        {
            foreach (var template in templates)
            {
                if (template.construction_plan_id == planID)
                {
                    return template;
                }
            }

            return null;
        }

        /// <summary>
        /// Only fills a null or empty repository. A second call with a different set is ignored, so
        /// ClearTemplates must run first to replace the templates.
        /// </summary>
        internal void SetTemplates(IEnumerable<TTemplate> newTemplates)
        {
            if (templates == null || templates.Count == 0)
            {
                templates = newTemplates.ToList<TTemplate>();
            }
        }

        internal void ClearTemplates()
        {
           if (templates != null)
            {
                this.templates.Clear();
            }
        }

        /// <summary>
        /// Keeps the existing objects by copying new values into them. It drops old templates whose
        /// id is absent from the new set and appends new ids at the end. For example, old {a, b}
        /// and new {b, c}: b is updated in place, a is removed, and c is appended, giving {b, c}.
        /// </summary>
        private void UpdateOrExtendTemplates(List<TTemplate> oldTemplates, IEnumerable<TTemplate> newTemplates)
        {
            List<TTemplate> updatedTemplates = new List<TTemplate>();
            foreach (TTemplate template in oldTemplates)
            {
                TTemplate newTemplate = newTemplates.FirstOrDefault(t => t.id == template.id);
                if (newTemplate != null)
                {
                    Helper.Reflection.CopyProperties(newTemplate, template);
                    updatedTemplates.Add(template);
                }
            }

            oldTemplates.RemoveAll(t => newTemplates.FirstOrDefault(u => u.id == t.id) == null);

            IEnumerable<TTemplate> rest = newTemplates.Where(t => updatedTemplates.FirstOrDefault(u => u.id == t.id) == null);
            oldTemplates.AddRange(rest);
        }
    }
}
