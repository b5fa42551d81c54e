/*
 * Defines the entry states, operation codes and error codes for an entry descriptor, plus a lookup
 * table that gives the next State for each operation applied in each state. Each State pairs a
 * target state with an error code. The constructor is private, so only the shared static instances
 * exist, and callers get one of them from getNextState. throwExceptionIfNeeded then turns an error
 * result into an exception, or into false for a missing key.
 */
using System;

namespace IBM.Ws.Caching.Xio
{
    internal class State
    {
        //
        // These are the states that an EntryDescriptor can be in
        // They are necessary because, updates may be triggered by a
        // Transaction that may be aborting or may have already
        // timed out.
        //
        public const int K_NA = -1;
        /// <summary>
        /// The values K_NULL through K_USP, 0 to 14, double as the column indexes of the states
        /// table; K_NA and K_ERROR fall outside it.
        /// </summary>
        public const int K_NULL = 0;
        public const int K_I = 1;	// Insert 
        public const int K_IP = 2;	// Insert Pending
        public const int K_U = 3;	// Update
        public const int K_UP = 4;	// Update Pending	
        public const int K_D = 5;	// Delete
        public const int K_DP = 6; 	// Delete Pending
        public const int K_ET = 7;	// Evict 
        public const int K_EG = 8;	// Evict Global
        public const int K_FM = 9;	// Loader after fetch's attempt 
        public const int K_FL = 10; // Loader after CKP fetch after fetch's attempt
        public const int K_T = 11;  // Touch operation
        public const int K_L = 12;	// Lock operation
        public const int K_US = 13;	// Update or Insert
        public const int K_USP = 14; // Update or Insert Pending 
        public const int K_ERROR = 99;
        //
        // These are the states which can trigger a transition
        //
        public const int OP_INSERT = 0;
        /// <summary>
        /// The OP_ values, 0 to 9, are the row indexes of the states table, in the same order as
        /// its rows.
        /// </summary>
        public const int OP_GET = 1;
        public const int OP_REMOVE = 2;
        public const int OP_PUT = 3;
        public const int OP_UPDATE = 4;
        public const int OP_EVICT_T = 5;
        public const int OP_EVICT_G = 6;
        public const int OP_TOUCH = 7;
        public const int OP_LOCK = 8;
        public const int OP_UPSERT = 9;
        //
        //
        // These are the error codes
        //
        public const int ERR_NOP = 0;
        public const int ERR_DUP = 1;
        public const int ERR_NOT_FOUND = 2;

        /// <summary>
        /// Shared transition results; every one except DUPLICATE_KEY and KEY_NOT_FOUND carries
        /// ERR_NOP with a real next state.
        /// </summary>
        public static readonly State NULL = new State(K_NULL, ERR_NOP);
        public static readonly State INSERT_PENDING = new State(K_IP, ERR_NOP);
        public static readonly State INSERT = new State(K_I, ERR_NOP);
        public static readonly State UPDATE_PENDING = new State(K_UP, ERR_NOP);
        public static readonly State UPDATE = new State(K_U, ERR_NOP);
        public static readonly State DELETE_PENDING = new State(K_DP, ERR_NOP);
        public static readonly State DELETE = new State(K_D, ERR_NOP);
        public static readonly State FETCH_MAP = new State(K_FM, ERR_NOP);
        public static readonly State FETCH_LOADER = new State(K_FL, ERR_NOP);
        public static readonly State EVICT_TRAN = new State(K_ET, ERR_NOP);
        public static readonly State EVICT_GLOBAL = new State(K_EG, ERR_NOP);
        public static readonly State TOUCH = new State(K_T, ERR_NOP);
        public static readonly State LOCK = new State(K_L, ERR_NOP);
        public static readonly State UPSERT_PENDING = new State(K_USP, ERR_NOP);
        public static readonly State UPSERT = new State(K_US, ERR_NOP);
        /// <summary>
        /// The two error results use K_ERROR as their next state, which is what
        /// throwExceptionIfNeeded checks for.
        /// </summary>
        public static readonly State DUPLICATE_KEY = new State(K_ERROR, ERR_DUP);
        public static readonly State KEY_NOT_FOUND = new State(K_ERROR, ERR_NOT_FOUND);

        /// <summary>
        /// Holds the state the entry moves to, or K_ERROR when the transition failed, in which case
        /// error_code says why.
        /// </summary>
        internal int next_state;
        internal int error_code;

        private State(int state, int err)
        {
            next_state = state;
            error_code = err;
        }

        /// <summary>
        /// Returns true for any non-error result. A missing key returns false, so the caller can
        /// treat it as a miss. A duplicate key throws DuplicateKeyException, and any other error
        /// code throws GridException; each message names the grid, map and key.
        /// </summary>
        internal bool throwExceptionIfNeeded(ObjectGrid objectGrid, string mapName, Object key)
        {
            if (next_state == K_ERROR)
            {
                switch (error_code)
                {
                    case ERR_NOT_FOUND:
                        return false;
                    case ERR_DUP:
                        throw new IBM.VeltaNor.Caching.Map.DuplicateKeyException("ObjectGrid=" + objectGrid.getName() + " Map="
                                + mapName + " Key=" + key);
                    case ERR_NOP:
                        throw new IBM.VeltaNor.Caching.GridException("ObjectGrid=" + objectGrid.getName() + " Map="
                                + mapName + " Key=" + key);
                    default:
                        throw new IBM.VeltaNor.Caching.GridException("Bad error code [" + error_code + "] ObjectGrid=" + objectGrid.getName() + " Map="
                                + mapName + " Key=" + key);
                }
            }
            return true;

        }

        /// <summary>
        /// currState must be 0 to 14 and operation 0 to 9, or the array index throws. For example,
        /// getNextState(K_D, OP_GET) is states[1][5], which is KEY_NOT_FOUND, and getNextState(K_I,
        /// OP_INSERT) is DUPLICATE_KEY.
        /// </summary>
        internal static State getNextState(int currState, int operation)
        {
            return states[operation][currState];
        }

        /// <summary>
        /// Declared after the shared instances because static fields initialize in textual order;
        /// placed above them, the table would be filled with nulls. Some transitions worth noting:
        /// insert on K_DP gives UPDATE_PENDING, remove on K_IP gives EVICT_TRAN, and every cell in
        /// the evict_G and upsert rows gives the same result.
        /// </summary>
        private static readonly State[][] states =
            {
                /* insert */    new State[] {INSERT_PENDING		,DUPLICATE_KEY		,DUPLICATE_KEY		,DUPLICATE_KEY		,DUPLICATE_KEY		,INSERT_PENDING		,UPDATE_PENDING		,INSERT_PENDING		,INSERT_PENDING		,DUPLICATE_KEY,DUPLICATE_KEY	,INSERT_PENDING	,INSERT_PENDING	,DUPLICATE_KEY,DUPLICATE_KEY},
                /* get	*/	new State[] {FETCH_MAP			,INSERT				,INSERT_PENDING		,UPDATE				,UPDATE_PENDING		,KEY_NOT_FOUND		,KEY_NOT_FOUND		,FETCH_MAP			,UPDATE				,FETCH_MAP	,FETCH_LOADER	,FETCH_MAP	,FETCH_MAP		,UPSERT		,UPSERT_PENDING},
                /* remove */	new State[] {DELETE_PENDING		,DELETE_PENDING		,EVICT_TRAN			,DELETE_PENDING		,DELETE_PENDING		,KEY_NOT_FOUND		,KEY_NOT_FOUND		,DELETE_PENDING		,DELETE_PENDING		,DELETE_PENDING,DELETE_PENDING	,DELETE_PENDING	,DELETE_PENDING	,DELETE_PENDING	,DELETE_PENDING},
                /* put */       new State[] {INSERT_PENDING		,UPDATE_PENDING		,INSERT_PENDING		,UPDATE_PENDING		,UPDATE_PENDING		,INSERT_PENDING		,UPDATE_PENDING		,UPDATE_PENDING		,UPDATE_PENDING		,UPDATE_PENDING,UPDATE_PENDING	,UPDATE_PENDING	,UPDATE_PENDING	,UPSERT		,UPSERT_PENDING},
                /* update */	new State[] {UPDATE_PENDING		,UPDATE_PENDING		,INSERT_PENDING		,UPDATE_PENDING		,UPDATE_PENDING		,KEY_NOT_FOUND		,KEY_NOT_FOUND		,UPDATE_PENDING		,UPDATE_PENDING		,UPDATE_PENDING,UPDATE_PENDING	,UPDATE_PENDING	,UPDATE_PENDING	,UPSERT		,UPSERT_PENDING},
                /* evict_T */   new State[] {NULL				,INSERT				,EVICT_TRAN			,UPDATE				,EVICT_TRAN			,DELETE				,EVICT_TRAN			,EVICT_TRAN			,EVICT_TRAN			,EVICT_TRAN	,EVICT_TRAN		,EVICT_TRAN		,LOCK			,EVICT_TRAN	,EVICT_TRAN},
                /* evict_G */   new State[] {EVICT_GLOBAL		,EVICT_GLOBAL		,EVICT_GLOBAL		,EVICT_GLOBAL		,EVICT_GLOBAL		,EVICT_GLOBAL		,EVICT_GLOBAL		,EVICT_GLOBAL		,EVICT_GLOBAL		,EVICT_GLOBAL,EVICT_GLOBAL	,EVICT_GLOBAL	,EVICT_GLOBAL	,EVICT_GLOBAL	,EVICT_GLOBAL},
                /* touch */     new State[] {TOUCH				,INSERT				,INSERT_PENDING		,UPDATE				,UPDATE_PENDING		,DELETE				,DELETE_PENDING		,TOUCH				,EVICT_GLOBAL		,FETCH_MAP	,FETCH_LOADER	,TOUCH		,TOUCH			,UPSERT		,UPSERT_PENDING},
                /* lock */      new State[] {LOCK				,INSERT				,INSERT_PENDING		,UPDATE				,UPDATE_PENDING		,DELETE				,DELETE_PENDING		,LOCK				,EVICT_GLOBAL		,FETCH_MAP	,FETCH_LOADER	,TOUCH		,LOCK			,UPSERT		,UPSERT_PENDING},
		        /* upsert*/     new State[] {UPSERT_PENDING		,UPSERT_PENDING		,UPSERT_PENDING		,UPSERT_PENDING		,UPSERT_PENDING		,UPSERT_PENDING		,UPSERT_PENDING		,UPSERT_PENDING		,UPSERT_PENDING		,UPSERT_PENDING,UPSERT_PENDING	,UPSERT_PENDING	,UPSERT_PENDING	,UPSERT_PENDING	,UPSERT_PENDING}
		    };
    }
}
