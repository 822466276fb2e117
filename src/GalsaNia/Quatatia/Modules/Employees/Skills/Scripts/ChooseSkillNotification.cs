/*
 * Runs the popup in which the player spends an employee's unspent experience points on skills.
 * ProcessData takes the point count. LateInit then builds one DummySkill copy per offered
 * template, carrying the employee's current level and buff, fills the swipe list and texts, and
 * clones the employee and a camera for the portrait. Each ImproveSkill call raises one copy,
 * spends a point and redraws, while the employee's own skills stay untouched. GetChangedSkills and
 * UsedPointsAmount later tell the caller what to apply, and DeInit clears the copies and destroys
 * the clones.
 */
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Experience;
using GalsaNia.Quatatia.Services;
using Newtonsoft.Json.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Employees.Skills.Scripts
{
    public class ChooseSkillNotification : AbstractNotification<ChooseSkillNotificationData>
    {
        #region Public fields

        public Text Title;
        public Text Content;
        public GameObject FireworkOverlay;
        public Animation ButtonAnimation;
        public Text EmployeeLevel;
        public GalsaNia.Scripts.UI.UIGameEntityView EmployeeView;

        public SwipeListConfig SwipeListConfig;

        #endregion

        #region Private fields

        /// <summary>
        /// Editable copies of the skills, one per offered template in template order; filled once
        /// by RefreshSkills and emptied only by DeInit.
        /// </summary>
        private List<ISkill> _skills = new List<ISkill>();
        /// <summary>
        /// Created on the first RefreshSkills and kept across refreshes, so the current page can be
        /// restored after each redraw.
        /// </summary>
        private SwipeListContentProvider<SkillViewModel, ISkill> _pageContentProvider;
        /// <summary>
        /// Set to the employee's points in ProcessData and lowered by one per improvement;
        /// ImproveSkill stops at zero, so it never wraps below it.
        /// </summary>
        private ulong _skillPointsLeft;
        private IExperienceLevelProvider _experienceLevelProvider;
        private IEmployeeManager _employeeManager;
        private Camera _cameraPrefab;

        #endregion
        

        #region Properties

        public ulong UsedPointsAmount
        {
            get
            {
                // Points spent so far in this popup: with 3 points and 1 left this returns 2. It
                // relies on ProcessData having set the count from the same Points value.
                return Data.Employee.Experience.Points - _skillPointsLeft;
            }
        }

        #endregion

        #region Protected functions
        
        protected override void registerServices()
        {
            base.registerServices();

            _experienceLevelProvider = _serviceLocator.GetService<IExperienceLevelProvider>();
            _employeeManager = _serviceLocator.GetService<IEmployeeManager>();
            // Loaded once here and cloned on each CreateEntityView; DeInit destroys only the
            // clones, never this prefab.
            _cameraPrefab = Resources.Load<Camera>("Prefabs/UI/Cameras/UIGameEntityViewCamera");
        }
        
        protected override void LateInit()
        {
            base.LateInit();
            RefreshSkills();
            RefreshContent();
            CreateEntityView();
        }
        
        public override void OnAwake()
        {
            base.OnAwake();
            // The portrait stays hidden until CreateEntityView has clones to show, and the
            // firework appears only after confirming.
            EmployeeView.gameObject.SetActive(false);
            if (FireworkOverlay != null)
                FireworkOverlay.gameObject.SetActive(false);
        }

        protected override void ProcessData(ChooseSkillNotificationData data)
        {
            // All current points start out available; UsedPointsAmount and the popup texts count
            // down from here.
            _skillPointsLeft = data.Employee.Experience.Points;
        }

        private void CreateEntityView()
        {
            EmployeeView.gameObject.SetActive(true);

            // Both clones are made per employee id; the camera sits at the origin and the employee
            // clone 100 units up, turned 180 degrees about Y, and the camera is enabled later by
            // the coroutine rather than at once.
            EmployeeView.Camera = EntityCloner.Clone(Data.Employee.Id, _cameraPrefab, Vector3.zero, Quaternion.identity);
            EmployeeView.GameObject = EntityCloner.Clone(Data.Employee.Id, _employeeManager.GetEmployeeEntity(Data.Employee), new Vector3(0f, 100f, 0f), Quaternion.Euler(new Vector3(0, 180, 0)));
            StartCoroutine(EntityCloner.EnableCameraDelayed(EmployeeView.Camera));

        }

        protected override void DeInit()
        {
            base.DeInit();
            
            // Emptying the copies makes the next RefreshSkills rebuild them from the employee's
            // current skills.
            _skills.Clear();
            
            // The camera's target texture, its object and the employee clone are destroyed and the
            // references nulled, so a second DeInit does nothing more.
            if (EmployeeView.Camera != null)
            {
                Destroy(EmployeeView.Camera.targetTexture);
                Destroy(EmployeeView.Camera.gameObject);
                EmployeeView.Camera = null;
            }
            if (EmployeeView.GameObject != null)
            {
                Destroy(EmployeeView.GameObject);
                EmployeeView.GameObject = null;
            }

            if (FireworkOverlay != null)
                FireworkOverlay.gameObject.SetActive(false);
        }
        
        private void RefreshSkills()
        {
            // Copies are made only when the list is empty, so a refresh after ImproveSkill keeps
            // the raised levels instead of resetting them.
            if(_skills.Count == 0)
            {
                foreach(VOSkillTemplate template in Data.SkillTemplates)
                {
                    // Templates are matched by reference; a template the employee lacks gives a
                    // copy at level 0 with no buff.
                    ISkill skill = Data.Employee.Skills.FirstOrDefault(e => e.Template == template);
                    ISkill dummySkill = new DummySkill()
                    {
                        Template = template,
                        Level = skill != null ? skill.Level : 0,
                        LevelBuff = skill != null ? skill.LevelBuff : 0
                    };
                    _skills.Add(dummySkill);
                }
            }
                
            if (_pageContentProvider == null)
            {
                _pageContentProvider = new SwipeListContentProvider<SkillViewModel, ISkill>(SwipeListConfig)
                {
                    UpdateDelegate = UpdateSkill,
                    ResetDelegate = ResetSkill,
                };
            }

            // The page index is read before UpdateData and restored afterwards, so the refresh
            // after each improvement does not move the list back to the first page.
            int currentPageIndex = _pageContentProvider.CurrentPageIndex;
            _pageContentProvider.UpdateData(_skills);
            SwipeListConfig.UpdateDataProvider(_pageContentProvider);
            _pageContentProvider.JumpToPage(currentPageIndex);
        }

        private void RefreshContent()
        {
            // One of three texts: the points left; otherwise the XP to the next level; or the
            // max-level message when the provider has no info for Level + 1.
            if(_skillPointsLeft > 0)
            {
                Content.text = Loca.Get("improve_skill_popup_content", new string[]{
                    "name", Data.Employee.Name.Translation,
                    "level", Data.Employee.Experience.Level.ToString(),
                    "points", _skillPointsLeft.ToString()});
            }
            else
            {
                IExperienceInfo experience = Data.Employee.Experience;
                IExperienceLevelInfo currentExperienceLevel = _experienceLevelProvider.GetExperienceLevelInfo(experience.Level);
                IExperienceLevelInfo nextExperienceLevel = _experienceLevelProvider.GetExperienceLevelInfo(experience.Level + 1u);
                if(nextExperienceLevel != null)
                {
                    // Example: the next level needs 500, the employee has 320, so 180 is shown.
                    string experienceNeeded = (nextExperienceLevel.Experience - experience.Current).ToString();
                    string nextExperienceLevelString = (experience.Level + 1u).ToString();
                    Content.text = Loca.Get("improve_skill_popup_content_no_points_left", new string[]{
                        "name", Data.Employee.Name.Translation,
                        "xp", experienceNeeded,
                        "level", nextExperienceLevelString});
                }
                else
                {
                    Content.text = Loca.Get("improve_skill_popup_content_max_level");
                }
            }

            Title.text = Data.Employee.Name.Translation;

            // The confirm button wiggles once at least one point is spent; since every
            // ImproveSkill calls this method, it plays again on each improvement.
            if (ButtonAnimation != null && UsedPointsAmount > 0)
            {
                ButtonAnimation.Play("Button_Wiggle");
            }

            if(EmployeeLevel != null)
            {
                EmployeeLevel.text = Data.Employee.Experience.Level.ToString();
            }


        }
        
        /// <summary>
        /// Reached by SendMessageUpwards from SkillViewModel.OnImproveSkill with the pressed item;
        /// source may be the item or a child of it, hence GetComponentInParent.
        /// </summary>
        public void ImproveSkill(GameObject source)
        {
            SkillViewModel skillVM = source.GetComponentInParent<SkillViewModel>();
            if (skillVM == null || skillVM.Skill == null)
                return;

            // Ignored when no points remain or the copy already equals its template's max level.
            if (_skillPointsLeft == 0 || skillVM.Skill.MaxLevelReached)
                return;
            
            // Improve raises the copy's level; then one point is spent, and both texts and list
            // are redrawn so every item sees the new point count.
            skillVM.Improve();
            _skillPointsLeft--;
            RefreshContent();
            RefreshSkills();
        }

        /// <summary>
        /// Returns the copies the employee should receive: level above 0 and either no matching
        /// real skill or a different level. Example: a real skill at 2 raised to 3 is included; an
        /// untouched template still at 0 is not.
        /// </summary>
        public IEnumerable<ISkill> GetChangedSkills()
        {
            List<ISkill> changedSkills = new List<ISkill>();

            foreach (ISkill dummySkill in _skills)
            {
                ISkill realSkill = Data.Employee.Skills.FirstOrDefault(e => e.Template == dummySkill.Template);
                if(dummySkill.Level > 0)
                {
                    if (realSkill == null || dummySkill.Level != realSkill.Level)
                    {
                        changedSkills.Add(dummySkill);
                    }
                }
            }
            return changedSkills;
        }

        /// <summary>
        /// Called by the swipe list for each shown item; setting Skill redraws the item, and
        /// Improvable feeds the button visibility check in LateUpdate.
        /// </summary>
        private void UpdateSkill(SkillViewModel vm, ISkill data, int index)
        {
            vm.Skill = data;
            vm.Improvable = _skillPointsLeft != 0;
            vm.UnusedPointsAmount.text = _skillPointsLeft.ToString();

            // Unchanged skills get a white normal color, undoing the highlight that
            // SkillViewModel.Improve sets.
            if (!GetChangedSkills().Contains(data))
            {
                Button button = vm.GetComponent<Button>();
                if(button != null)
                {
                    ColorBlock colors = button.colors;
                    colors.normalColor = Color.white;
                    button.colors = colors;
                }
            }
        }

        /// <summary>
        /// Clearing Skill hides the item through SkillViewModel.Refresh.
        /// </summary>
        private void ResetSkill(SkillViewModel vm, int index)
        {
            vm.Skill = null;
        }

        /// <summary>
        /// Rewinds, plays, samples and stops, posing the button at the clip's first frame so no
        /// wiggle carries into the next opening.
        /// </summary>
        public override void OnCloseAnimFinished()
        {
            base.OnCloseAnimFinished();
            if (ButtonAnimation != null)
            {
                ButtonAnimation.Rewind();
                ButtonAnimation.Play();
                ButtonAnimation.Sample();
                ButtonAnimation.Stop();
            }
        }

        /// <summary>
        /// Called by ChooseSkillNotificationButton on confirm; DeInit hides the overlay again.
        /// </summary>
        public void ShowFireWork()
        {
            if (FireworkOverlay != null)
                FireworkOverlay.SetActive(true);
        }
        #endregion
    }
}
