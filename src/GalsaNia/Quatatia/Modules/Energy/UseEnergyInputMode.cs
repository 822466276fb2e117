/*
 * Input mode in which selecting a game entity tries to spend energy on it. Start shows a one-time
 * hint to users at evo level 2 or below, and both Cancel and Commit hide that hint by its id. A
 * selected entity with a UseEnergyModule gets the click passed on. For any other entity, the first
 * module that has feedback may show it, and an invalid-target message is published, which
 * EnergyWidget turns into an effect. Cell clicks, hover, press and hold do nothing, and the view
 * does not scroll at the border.
 */
using System.Linq;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Input;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Hints;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User;
using Alvario.Stonies.Modules.Hints;

namespace GalsaNia.Quatatia.Modules.Energy
{
   public class UseEnergyInputMode : IInputMode
   {
      private IMessageBus _messageBus;

      private IUserManager _userManager;

      public UseEnergyInputMode(IMessageBus bus)
      {
         _messageBus = bus;
      }

      #region IInputMode Members

      public void Start()
      {
         _userManager = ServiceLocator.Instance.GetService<IUserManager>();

         // Levels up to and including 2 get the hint, e.g. level 3 does not.
         if (_userManager.User.EvoLevel <= 2)
         {
            _messageBus.Publish(new ShowHintMessage(this, new HintConfig("lightning_mode", Loca.Get("hint_lightning_spell"), "blitz_i", false, HintPriority.Normal, 0, HintManager.RenderTypes.Arbitrarily, dontShowAgain: true)));
         }
      }

      public void Cancel()
      {
         HideHint();
      }

      public void Commit()
      {
         HideHint();
      }

      private void HideHint()
      {
         _messageBus.Publish(new HideHintMessage(this, "lightning_mode"));
      }

      public bool IsHotZone(Cell cell)
      {
         return false;
      }

      public void OnClicked(Cell cell)
      { }

      public void OnEntitySelected(GameEntity entity)
      {
         if (entity.HasModule<UseEnergyModule>())
         {
            UseEnergyModule module = entity.GetModule<UseEnergyModule>();
            module.EntityClicked();
         }
         else
         {
            // Only the first module with HasFeedback shows feedback. The invalid-target message is
            // published whether or not such a module exists.
            IMayNotUseEnergyModule notUseEnergyModule = entity.GetModules<IMayNotUseEnergyModule>().FirstOrDefault(e => e.HasFeedback);
            if(notUseEnergyModule != null) notUseEnergyModule.ShowNegativeEnergyUseFeedback();
            _messageBus.Publish(new EnergyModeInvalidTargetMessage(this, entity));
         }
      }

      public void SetCurrentCell(Cell cell)
      {
      }

      public void SetDown(bool down, Cell cell)
      {
      }

      public bool ShouldScrollAtBorder
      {
         get { return false; }
      }

      public void OnEntityHeldDown(GameEntity entity)
      { }
      #endregion
   }
}
