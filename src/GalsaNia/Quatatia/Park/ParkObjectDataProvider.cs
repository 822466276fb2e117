/*
 * Entity module that links a game entity to its park object data and template, and sends its
 * changes to the server through commands. The generic subclass only adds typed access to the same
 * template and data. Before the create and update commands run, UpdatePosition copies the entity's
 * cell, flip and rotation into the data object, so each command carries the current placement. The
 * action strings and the default sound are passed to the commands as set here or by subclasses.
 */
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.ValueObjects;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Entities.Modules;
using UnityEngine;
using Assets.Quatatia.Park.Factories;
using GalsaNia.Quatatia.Park.Commands;

namespace GalsaNia.Quatatia.Park
{
    /// <summary>
    /// Typed view that keeps the template and data as TTemplate and TData, next to the untyped
    /// references of the base class.
    /// </summary>
    public class ParkObjectDataProvider<TTemplate, TData> : ParkObjectDataProvider
        where TTemplate : VOParkObjectTemplate
        where TData : VOParkObject
    {
        protected TTemplate template;
        protected TData data;

        protected ParkObjectDataProvider(GameEntity owner, TTemplate template, TData data, GameEntityType type) : base (owner, template, data, type)
        {
            this.template = template;
            this.data = data;
        }

        public TTemplate Template { get { return template; } }
        public TData Data { get { return data; } }
    }

    public class ParkObjectDataProvider : IGameEntityDataProvider, IGameEntityModule, ITemplateNameProviderModule
    {
        protected VOParkObjectTemplate _template;
        private VOParkObject _data;
        private GameEntityType _gameEntityType;
        /// <summary>
        /// Sound name passed to CreateEntityCommand and played by PlaySound() without arguments;
        /// the constructor sets a fixed default.
        /// </summary>
        protected string _defaultSound;
        /// <summary>
        /// Action names for the remove, update and create commands. They stay null unless a
        /// subclass sets them.
        /// </summary>
        protected string removalAction;
        protected string updateAction;
        protected string createAction;
        /// <summary>
        /// Set by Hide and cleared by Show; this class only stores the flag.
        /// </summary>
        protected bool _hidden;

        protected ParkObjectDataProvider(GameEntity owner, VOParkObjectTemplate template, VOParkObject deco, GameEntityType type)
        {
            _template = template;
            _data = deco;
            _gameEntityType = type;
            Owner = owner;
            _defaultSound = "gebaeude_platzieren_sound";
        }

        public bool IsHidden
        {
            get { return _hidden; }
        }

        public GameEntity Owner { get; set; }
        public VOParkObjectTemplate Template { get { return _template; } }
        public VOParkObject Data { get { return _data; } }

        public virtual void CommitEntityRemoval()
        {
            // The command is built through the virtual factory method, so a subclass override
            // changes the command used by this commit.
            RemoveEntityCommand command = RemoveEntityCommand();
            command.Execute();
        }

        public virtual RemoveEntityCommand RemoveEntityCommand()
        {
            return new RemoveEntityCommand(removalAction, this);
        }
        /// <summary>
        /// Commit the changes (Move, Rotate) to the server
        /// </summary>
        public void CommitUpdate()
        {
            // The position is copied first, so the update command sends the entity's current cell,
            // flip and rotation.
            UpdatePosition();
            var command = new UpdateEntityCommand(updateAction, this);
            command.Execute();
        }

        public virtual void CommitEntityCreation()
        {
            // The position is copied before creation for the same reason as in CommitUpdate.
            UpdatePosition();
            CreateEntityCommand command = CreateEntityCommand();
            command.Execute();
        }

        public virtual CreateEntityCommand CreateEntityCommand()
        {
            return new CreateEntityCommand(createAction, this, _defaultSound);
        }

        protected void PlaySound(string soundName)
        {
            // Does nothing when the owner has no SoundModule.
            SoundModule soundModule = Owner.GetModule<SoundModule>();
            if (soundModule != null)
            {
                soundModule.PlaySound(soundName);
            }
        }

        public void PlaySound()
        {
            PlaySound(_defaultSound);
        }

        public void UpdatePosition()
        {
            // Without an owner, the data keeps its old position values.
            if (Owner == null) return;
            
            _data.cell_x = Owner.Spatial.Cell.X;
            _data.cell_y = Owner.Spatial.Cell.Y;
			_data.flipped = Owner.Spatial.Flipped;
			_data.Rotation = Owner.Spatial.Rotation;
        }

        public string Id
        {
            get { return _data.id; }
        }

        public GameEntityType GameEntityType
        {
            get { return _gameEntityType; }
        }

        /// <summary>
        /// Explicit interface member: the template name is the entity type's TypeString, reachable
        /// only through ITemplateNameProviderModule.
        /// </summary>
        string ITemplateNameProviderModule.TemplateName
        {
            get { return _gameEntityType.TypeString; }
        }

        public virtual void Hide()
        {
            _hidden = true;
        }

        public virtual void Show()
        {
            _hidden = false;
        }
    }
}
