/*
 * Pools reusable output, input and partition contexts in one process-wide instance, each kind in
 * its own fixed array used as a stack. A get call pops a pooled context under a lock on that
 * array, or creates one when the pool is empty, then binds the caller's stream (and plugin or data
 * context) outside the lock. A return call resets the context and pushes it back if there is room,
 * otherwise drops it. After returning a context the caller must stop using it, since another
 * thread may already have taken it.
 */
using System;

namespace IBM.Ws.Caching.Xio
{
    class XDFContextHelper
    {

        /// <summary>
        /// Capacity of each pool; contexts returned while a pool holds this many are left for
        /// garbage collection.
        /// </summary>
        private static int CONTEXT_POOL_SIZE= 100;

        /// <summary>
        /// The static initializer runs the constructor while INSTANCE is still null, so its guard
        /// lets this first call through.
        /// </summary>
        private static XDFContextHelper INSTANCE = new XDFContextHelper();
        private OutputContext[] outputCtxCache;
        /// <summary>
        /// Number of pooled output contexts and index of the next free slot: slots below it hold
        /// contexts, slots from it up are null.
        /// </summary>
        private int outputContextUsageCount;
        
        private InputContext[] inputCtxCache;
        private int inputContextUsageCount;
        
        private PartitionContext[] partitionCtxCache;
        private int partitionContextUsageCount;

        private XDFContextHelper()
        {
            // Any construction after INSTANCE is set throws, keeping a single set of pools.
            if(INSTANCE!=null)
            {
                throw new Exception("This should only ever be called once locally");
            }

            outputCtxCache = new OutputContext[CONTEXT_POOL_SIZE];
            inputCtxCache = new InputContext[CONTEXT_POOL_SIZE];
            partitionCtxCache = new PartitionContext[CONTEXT_POOL_SIZE];
        }
        
        public static OutputContext getOutputContext(IBM.Ws.Caching.Serializer.XsDataOutputStream dataObjectOutput, XDFSerializerPlugin plugin)
        {
            return INSTANCE.getOutputContextInternal(dataObjectOutput, plugin);
        }

        private OutputContext getOutputContextInternal(IBM.Ws.Caching.Serializer.XsDataOutputStream dataObjectOutput, XDFSerializerPlugin plugin)
        {
            OutputContext ctx = null;
            // Locking the array itself guards both the slots and the matching count.
            lock (outputCtxCache)
            {
                if (this.outputContextUsageCount > 0) 
                {
                    // Pop from the top: with a count of 3 the context in slot 2 is taken and the
                    // count becomes 2.
                    outputContextUsageCount--;
                    ctx = outputCtxCache[outputContextUsageCount];
                    // Clearing the slot keeps the pool from holding a reference to a context that
                    // is now in use.
                    outputCtxCache[outputContextUsageCount] = null;
                }
            }
            if(ctx==null)
            {
                // Unable to grab a context from the object cache.
                ctx = new OutputContext();
            }
            // Stream and plugin are set on every handout, so a pooled context never keeps its
            // previous caller's stream.
            ctx.setOutputStream(dataObjectOutput);
            ctx.setPlugin(plugin);
            return ctx;
        }

        public static void returnOutputContext(OutputContext ctx)
        {
            INSTANCE.returnOutputContextInternal(ctx);
        }

        private void returnOutputContextInternal(OutputContext ctx)
        {
            //returning it so that it can be reused.
            // Cache the context in the object cache
            if (ctx != null)
            {
                // Reset happens before the lock, so only reset contexts enter the pool and the
                // lock is held only for the push.
                ctx.reset();
                lock (outputCtxCache)
                {
                    // With a full pool of 100 the context is simply dropped.
                    if (outputContextUsageCount < CONTEXT_POOL_SIZE)
                    {
                        // Post-increment pushes onto the top: with a count of 2 the context goes
                        // into slot 2 and the count becomes 3.
                        outputCtxCache[outputContextUsageCount++] = ctx;
                    }
                }
            }
        }


        public static InputContext getInputContext(IBM.Ws.Caching.Serializer.XsDataInputStream dataObjectInput)
        {
            return INSTANCE.getInputContextInternal(dataObjectInput);
        }

        private InputContext getInputContextInternal(IBM.Ws.Caching.Serializer.XsDataInputStream dataObjectInput)
        {
            InputContext ctx = null;
            lock (inputCtxCache)
            {
                if(inputContextUsageCount > 0)
                {
                    inputContextUsageCount--;
                    ctx = inputCtxCache[inputContextUsageCount];
                    inputCtxCache[inputContextUsageCount] = null;
                }
            }
            if(ctx==null)
            {
                ctx = new InputContext();
            }
            // Only the stream is bound here; any other state was cleared by reset when the context
            // was returned.
            ctx.InputStream = dataObjectInput;
            return ctx;
        }
        
        public static void returnInputContext(InputContext ctx)
        {
            INSTANCE.returnInputContextInternal(ctx);
        }

        private void returnInputContextInternal(InputContext ctx)
        {
            if (ctx != null)
            {
                ctx.reset();

                lock (inputCtxCache)
                {
                    if (inputContextUsageCount < CONTEXT_POOL_SIZE)
                    {
                        inputCtxCache[inputContextUsageCount++] = ctx;
                    }
                }
            }
        }

        public static PartitionContext getPartitionContext(DataObjectContext dataObjectContext, IBM.Ws.Caching.Serializer.XsDataInputStream inputStream)
        {
            return INSTANCE.getPartitionContextInternal(dataObjectContext, inputStream);
        }
        private PartitionContext getPartitionContextInternal(DataObjectContext dataObjectContext, IBM.Ws.Caching.Serializer.XsDataInputStream inputStream)
        {
            PartitionContext ctx = null;
            lock (partitionCtxCache)
            {
                if (partitionContextUsageCount > 0)
                {
                    partitionContextUsageCount--;
                    ctx = partitionCtxCache[partitionContextUsageCount];
                    partitionCtxCache[partitionContextUsageCount] = null;
                }
            }
            if(ctx==null)
            {
                // A new context already gets both values from its constructor; the two assignments
                // below matter for pooled ones.
                ctx = new PartitionContext(dataObjectContext, inputStream);
            }
            ctx.setDataObjectContext(dataObjectContext);
            ctx.InputStream = inputStream;
            return ctx;
        }

        public static void returnPartitionContext(PartitionContext ctx)
        {
            INSTANCE.returnPartitionContextInternal(ctx);
        }

        private void returnPartitionContextInternal(PartitionContext ctx)
        {
            // returning it so that it can be reused.
            if ( ctx != null ) 
            {
                ctx.reset();
                // Stream, query plan and data context are cleared after reset, so a pooled context
                // keeps no reference to them.
                ctx.InputStream = null;
                ctx.setQueryPlan(null);
                ctx.setDataObjectContext(null );
                // Cache the context in the object cache
                lock (partitionCtxCache)
                {
                    if (partitionContextUsageCount < CONTEXT_POOL_SIZE)
                    {
                        partitionCtxCache[partitionContextUsageCount++] = ctx;
                    }
                }
            }    
            
        }

    }
}
