/*
 * Chamber module for the highscores chamber. It never reports a required action or new content, so
 * it adds nothing to the container's pending state. Opening it publishes a navigation request that
 * shows the highscores window, with an action carrying the owning container module and this
 * chamber's data.
 */
using Quatatia.Modules.Container.ui;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;

namespace Quatatia.Modules.Container.highscores
{
    public class HighscoresChamberModule : IGameEntityModule, IContainerChamberModule
    {
        #region Fields

        private VOHighscoresChamber _data;
        private IMessageBus _messageBus;

        #endregion

        #region Constructors

        public HighscoresChamberModule(VOHighscoresChamber chamber)
        {
            _data = chamber;
            _messageBus = ServiceLocator.Instance.GetService<IMessageBus>();
        }

        #endregion

        #region Properties

        #region IGameEntityModule

        public GameEntity Owner
        {
            get;
            set;
        }
        #endregion

        #endregion

        #region Implementation of IContainerChamberModule

        public bool ActionRequired
        {
            get
            {
                return false;
            }
        }

        public IContainerChamber Data
        {
            get
            {
                return _data;
            }
        }

        public bool NewContent
        {
            get
            {
                return false;
            }
        }

        public void OpenChamber()
        {
            // Owner must already be set here, because the container module is looked up on it.
            ChamberWindowAction action = new ChamberWindowAction(Owner.GetModule<ContainerModule>(), _data);
            ServiceLocator.Instance.GetService<IMessageBus>().Publish(new Navigate(this, typeof (ui.HighscoresChamberWindow), NavigateAction.Show, WindowMode.RessourcesUsable, action, false));
        }

        #endregion
    }
}
