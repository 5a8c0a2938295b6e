/*
 * Drives one WorkEventSwapBatch through a repeating cycle split across two update components. On
 * each update, the back end checks whether the batch is in IDLE_STATE and has waiting events; if
 * so, it swaps the batch and sends it to the worker through Worker.AddHighest. The front end
 * registers TransformComplete for the batch's COMPLETE_STATE. That callback sets the batch back to
 * IDLE_STATE and calls Sync, which lets the back end's check pass again. The outer class wires
 * both ends to the same batch, publishes itself as ITransformBatcherService and adds both ends to
 * a screen.
 */
using Microsoft.Xna.Framework;
using Integrity.Utils;
using Integrity.Work;
using Integrity.Screen;

namespace Integrity.Component 
{
    public class TransformBatcher : ITransformBatcherService
    {
        /// <summary>
        /// The single batch shared by both ends and exposed through TransformBatch.
        /// </summary>
        WorkEventSwapBatch transformBatch;
        TransformBatcherFrontEnd frontEnd;
        TransformBatcherBackEnd backEnd;
        Game game;
                
        public WorkEventSwapBatch TransformBatch { get { return transformBatch; } }

        private class TransformBatcherFrontEnd : UpdateComponent
        {
            public WorkEventSwapBatch TransformBatch;
            StateChange transformComplete;

            public TransformBatcherFrontEnd(Game g) : base(g) 
            {
                transformComplete = new StateChange(TransformComplete);
                UpdateOrder = 100;
            }

            public void Initialize()
            {
                stateController.RegisterState(TransformBatch.StateEntity,
                    new StateEntityBinding(WorkState.COMPLETE_STATE, transformComplete));
            }

            public void TransformComplete() 
            {
                // Without this reset the back end's idle check would never pass again, and no
                // further batch would be queued.
                TransformBatch.StateEntity.State = WorkState.IDLE_STATE;
                TransformBatch.Sync();
            }
        }

        private class TransformBatcherBackEnd : UpdateComponent
        {
            public WorkEventSwapBatch TransformBatch;            
            
            public TransformBatcherBackEnd(Game g) : base (g) 
            {
                UpdateOrder = 10000;
                UpdateCount = 1;
            }

            public override void Update()
            {
                if (TransformBatch.StateEntity.State == WorkState.IDLE_STATE && TransformBatch.WaitingEventCount > 0)
                {
                    TransformBatch.Swap();
                    TransformBatch.AddToQueue();
                }
            }
        }

        public TransformBatcher(Game g) 
        {
            game = g;
            frontEnd = new TransformBatcherFrontEnd(g);
            backEnd = new TransformBatcherBackEnd(g);
            transformBatch = new WorkEventSwapBatch();
            transformBatch.UpdateComponent = frontEnd;
            transformBatch.AddToWorkQueueMethod = Worker.AddHighest;
            // Assigned before Initialize, which reads TransformBatch.StateEntity to register the
            // callback.
            frontEnd.TransformBatch = TransformBatch;
            frontEnd.Initialize();

            backEnd.TransformBatch = TransformBatch;
        }


        #region ITransformBatcherService Members

        public void Dispose()
        {
        }

        public void AddServices()
        {
            game.Services.AddService(typeof(ITransformBatcherService), this);
        }

        public void RemoveServices()
        {
            game.Services.RemoveService(typeof(ITransformBatcherService));
        }

        public void AddToScreen(Screen.Screen screen)
        {
            screen.Add(frontEnd);
            screen.Add(backEnd);
        }

        #endregion
    }
}
