namespace IBM.Ws.Caching.Xio
{
    /// <summary>Entry states of a DiffMapValue under the names DiffMap uses (codes of State).</summary>
    internal static class StateImpl
    {
        public const int illegal_state = State.K_NA;
        public const int clean_state = State.K_NULL;
        public const int get_clean_state = State.K_FM;
        public const int evict_state = State.K_FL;
    }

    /// <summary>Operations that move an entry between states (codes of State).</summary>
    internal enum StateOperation
    {
        insert_op = State.OP_INSERT,
        get_op = State.OP_GET,
        remove_op = State.OP_REMOVE,
        put_op = State.OP_PUT,
        update_op = State.OP_UPDATE,
        invalidate_op = State.OP_EVICT_T,
        invalidate_global_op = State.OP_EVICT_G,
        touch_op = State.OP_TOUCH,
        lock_op = State.OP_LOCK,
        upsert_op = State.OP_UPSERT,
    }
}
