namespace IBM.Ws.Caching.Serializer
{
	class InputStreamUtil
	{
		/**
		 * Compare the contents in this stream to that of another.  Will start at the start
		 * of each stream.  Available() is use to determine the size of the underlying object.
		 * 
		 * This code will start an equal number of bytes in from each end of the stream.  This
		 * should be faster than a one way comparison for most cases where we have appended versions
		 * of an object.
		 * 
		 * @param stream1 to compare
		 * @param stream2 to compare
		 * @return true if there is an exact match of bytes
		 * @throws IOException
		 */
		public static bool contentEquals(XsDataInputStream stream1, XsDataInputStream stream2)
		{
			// This compares from the streams' current positions as reported by available(), yet
			// indexes them absolutely from 0; streams of different lengths return false at once.
			int noBytes = stream1.available();
			if (noBytes != stream2.available())
			{
				return false;
			}

			// Adjust for the stream length being odd, so the middle byte is
			// also compared.
			int halfBytes = noBytes / 2 + noBytes % 2;

			int start = 0;
			int end = noBytes - 1;
			for (int i = 0; i < halfBytes; ++i)
			{
				// Get the bytes in the stream starting at the first and last byte.
				// We will iterate inwards from either end.
				stream1.position(start);
				stream2.position(start);
				if (stream1.readByte() != stream2.readByte())
				{
					return false;
				}
				stream1.position(end);
				stream2.position(end);
				if (stream1.readByte() != stream2.readByte())
				{
					return false;
				}
				++start;
				--end;
			}

			// All bytes checked as equal - return true
			return true;
		}
	}
}
