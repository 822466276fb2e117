/*
 * Runs a game command locally and then queues it for the server batch. Execute first passes
 * through ValidateExecution. Once validated, it runs ExecuteCommand, starts the effects coroutine,
 * fills the transfer data and adds a batch entry whose target is the command itself. The batch can
 * then report back through ActionDone or ActionFailed.
 */
namespace GalsaNia.Quatatia.Modules.Commands {
    using System.Collections;
    using System.Collections.Generic;
    using GalsaNia.Core.Game.Entities;
    using GalsaNia.Core.Messages;
    using GalsaNia.Core.Service;
    using GalsaNia.Core.Util;
    using GalsaNia.Core.Utils;
    using GalsaNia.Quatatia.Modules.Employees;
    using GalsaNia.Quatatia.Modules.Items.Products;
    using GalsaNia.Quatatia.Park;
    using GalsaNia.Quatatia.WebServices.Batches;
    using Galsania.Quatatia.WebServices.DataTransfer;

    public abstract class AbstractCommand: ICommand, IExecutionBatchTarget {
        public enum BatchType {
            Instant,
            Lazy,
        }

        /// <summary>
        /// These services are static and shared by every command. Each is resolved only while still
        /// null, so the first command constructed fetches them and later ones reuse them.
        /// </summary>
        protected static IMessageBus _messageBus;
        protected static IEmployeeManager _employeeManager;
        protected static IProductManager _productManager;

        protected static ICoroutineStarter _coroutineStarter;
        protected static IInstanceManager _instanceManager;

        private static IBatchManager _batchManager;

        protected BatchType _batchType;

        private Dictionary<string, object> _data;
        private bool _validated;

        public AbstractCommand() {
            if(_batchManager == null) {
                _batchManager = ServiceLocator.Instance.GetService<IBatchManager>();
            }

            if(_messageBus == null) {
                _messageBus = ServiceLocator.Instance.GetService<IMessageBus>();
            }

            if(_employeeManager == null) {
                _employeeManager = ServiceLocator.Instance.GetService<IEmployeeManager>();
            }

            if(_instanceManager == null) {
                _instanceManager = ServiceLocator.Instance.GetService<IInstanceManager>();
            }

            if(_productManager == null) {
                _productManager = ServiceLocator.Instance.GetService<IProductManager>();
            }

            if(_coroutineStarter == null) {
                _coroutineStarter = ServiceLocator.Instance.GetService<ICoroutineStarter>();
            }

            // Commands default to Lazy and wait in the batch until something runs it. A subclass
            // sets Instant to run the batch as soon as its entry is added.
            _batchType = BatchType.Lazy;
            _data = new Dictionary<string, object>();
        }

        public Dictionary<string, object> TransferData {
            get {
                return _data;
            }
        }

        /// <summary>
        /// The first call validates instead of running, and ExecutionValidated sets the flag and
        /// calls back in. ExecuteCommand runs before AddTransferData, so values it sets can be
        /// sent. The flag stays set and Dictionary.Add throws on an existing key, so a second call
        /// on the same instance throws at the command_name entry.
        /// </summary>
        public void Execute() {
            if(!_validated) {
                ValidateExecution();
            } else {
                ExecuteCommand();
                _coroutineStarter.StartCoroutine(PlayExecutionEffects());
                _data.Add("command_name", CommandName);
                AddTransferData(_data);
                AddCommandToBatch();
                OnCommandAdded();
            }
        }

        public abstract string CommandName { get; }

        protected abstract void ExecuteCommand();

        protected abstract void AddTransferData(Dictionary<string, object> data);

        /// <summary>
        /// An override may defer or refuse. The command runs only once ExecutionValidated is
        /// called, so an override that never calls it leaves the command unexecuted.
        /// </summary>
        protected virtual void ValidateExecution() {
            ExecutionValidated();
        }

        protected void ExecutionValidated() {
            _validated = true;
            Execute();
        }

        protected void AddCommandToBatch() {
            var batchEntry = new ExecutionBatchEntry();
            batchEntry.Target = this;
            batchEntry.Data = TransferData;
            // Instant commands also go into the lazy batch. They differ only in that the batch is
            // executed right after they are added.
            _batchManager.LazyBatch.AddBatchAction(batchEntry);
            if(_batchType == BatchType.Instant) {
                _batchManager.LazyBatch.Execute();
            }
        }

        protected virtual void OnCommandAdded() {
        }

        protected virtual IEnumerator PlayExecutionEffects() {
            yield break;
        }

        public virtual void ActionDone(ExecutionBatchResult result) {
        }

        public virtual void ActionFailed(ExecutionBatchResult result) {
            Logger.Log("[Commands]Command '" + CommandName + "' failed", LogLevel.Error);
        }
    }
}
