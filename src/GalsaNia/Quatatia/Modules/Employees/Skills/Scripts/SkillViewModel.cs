/*
 * Item view for one skill in the popup's swipe list. Setting Skill redraws name, description,
 * progress bar, label and icon, or hides the item when null. Improve raises the shown skill by one
 * and highlights the item, and OnImproveSkill sends a press up the hierarchy to
 * ChooseSkillNotification.ImproveSkill. LateUpdate shows the improve button only while Improvable
 * is set and the button lies horizontally inside the enclosing Mask.
 */
using GalsaNia.Core.DataBinding;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Employees.Skills.Scripts
{
    public class SkillViewModel : MonoBehaviour, IViewModel
    {
        #region Public fields

        public Text Name;
        public Text Description;
        public ProgressBar Progress;
        public Text ProgressLabel;
        public Button ImproveButton;
        public Image Icon;
        public Text UnusedPointsAmount;

        #endregion

        #region Properties

        public ISkill Skill
        {
            get { return _skill; }
            set
            {
                _skill = value;
                Refresh();
            }
        }

        /// <summary>
        /// Set by the popup from the points left, cleared by Improve at max level, and read every
        /// frame in LateUpdate.
        /// </summary>
        public bool Improvable
        {
            get;
            set;
        }

        private Mask Mask
        {
            get
            {
                // Searches this object and its ancestors, inactive ones included, for a Mask and
                // caches the first found; while none is found, the search repeats on each access.
                if (_mask == null)
                {
                    for (Transform parent = transform; parent != null; parent = parent.parent)
                    {
                        _mask = parent.GetComponentsInParent<Mask>(true).FirstOrDefault();
                        if (_mask != null)
                            break;
                    }
                }
                return _mask;
            }
        }

        #endregion

        #region Private fields

        private ISkill _skill;
        private Mask _mask;
        
        #endregion

        #region Private functions

        private void Refresh()
        {
            // Marks the nearest RectTransform from this object upward for a layout rebuild, since
            // the texts below can change size.
            RectTransform rect = GetComponentInParent<RectTransform>();
            if (rect != null) LayoutRebuilder.MarkLayoutForRebuild(rect);

            if(Skill == null)
            {
                gameObject.SetActive(false);
                return;
            }
            else
                gameObject.SetActive(true);

            if(Name != null)
            {
                Name.text = Skill.Template.Translation;
            }
            if(Description != null)
            {
                // Learned skills show the level-based Skill.DescriptionText; skills still at level
                // 0 show the template's general description.
                if(Skill.Level > 0)
                {
                    Description.text = Skill.DescriptionText;
                }
                else
                {
                    Description.text = Skill.Template.DescriptionTranslation;
                }
            }
            if(Progress != null)
            {
                Progress.MaxAmount = Skill.Template.MaxLevel;
                Progress.CurrentAmount = Skill.Level;
            }
            if(ProgressLabel != null)
            {
                // The buff is added to both sides: level 2, buff 1 and max 5 show 3/6, while the
                // bar above uses the level without buff.
                ProgressLabel.text = string.Format("{0}/{1}", Skill.Level + Skill.LevelBuff, Skill.Template.MaxLevel + Skill.LevelBuff);
            }

            // The sprite is loaded from Resources by the template's _id.
            Icon.sprite = Resources.Load<Sprite>("Sprites/Icons/Skills/" + Skill.Template._id);
        }

        #endregion
        
        #region Unity callbacks

        private void LateUpdate()
        {
            if(ImproveButton != null && Mask != null && Mask.enabled)
            {
                Vector3[] corners = new Vector3[4];
                Mask.rectTransform.GetWorldCorners(corners);
                RectTransform rectTransform = (RectTransform)ImproveButton.transform;
                // GetWorldCorners fills bottom-left, top-left, top-right, bottom-right, so
                // corners[0].x and corners[2].x are the mask's left and right edges; the button's
                // pivot must lie strictly between them.
                if (Improvable && rectTransform.position.x > corners[0].x && rectTransform.position.x < corners[2].x)
                    ImproveButton.gameObject.SetActive(true);
                else
                    ImproveButton.gameObject.SetActive(false);
            }
        }
        #endregion
        
        #region Public functions

        public void Improve()
        {
           	// The pressed look is kept by copying the highlighted color into the normal color;
           	// ChooseSkillNotification.UpdateSkill sets it back to white for unchanged skills.
           	Button button = GetComponent<Button>();
            if (button != null)
            {
                ColorBlock colors = button.colors;
                colors.normalColor = button.colors.highlightedColor;
                button.colors = colors;
            }

            // Bar and level are raised separately here, without a full Refresh.
            Progress.CurrentAmount++;
            Skill.Level++;

            // Improvable turns false once the level equals the template maximum.
            Improvable = !Skill.MaxLevelReached;
        }

        public void OnImproveSkill()
        {
            // Starting at the parent, the message travels up the hierarchy to the popup's
            // ImproveSkill, with this item as source.
            transform.parent.SendMessageUpwards("ImproveSkill", gameObject);
        }
        #endregion
    }
}
