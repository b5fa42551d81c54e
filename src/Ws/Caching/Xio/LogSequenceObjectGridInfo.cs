/*
 * Mutable holder for a grid's name, type, index and client id, exposed as plain get/set properties
 * over private fields. The constructor sets only the name and type, so the index stays -1 and the
 * client id stays null until they are assigned.
 */
using System;

namespace IBM.Ws.Caching.Xio
{
    sealed class LogSequenceObjectGridInfo
    {         	    
	    private String ivObjectGridName;
        private int ivObjectGridType;        
        private int ivObjectGridIndex = -1;
        private String ivClientID;

        public String IvObjectGridName
        {
            get { return ivObjectGridName; }
            set { ivObjectGridName = value; }
        }

        public int IvObjectGridType
        {
            get { return ivObjectGridType; }
            set { ivObjectGridType = value; }
        }

        public int IvObjectGridIndex
        {
            get { return ivObjectGridIndex; }
            set { ivObjectGridIndex = value; }
        }

        public String IvClientID
        {
            get { return ivClientID; }
            set { ivClientID = value; }
        }

        public LogSequenceObjectGridInfo(String objectGridName, int objectGridType)
        {
            ivObjectGridName = objectGridName;
            ivObjectGridType = objectGridType;
        }
	}
}
