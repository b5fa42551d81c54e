/*
 * Adds version handling to a value serializer. It reads a version from existing serialized data
 * into an output stream and writes an updated version to an output stream. It also compares two
 * serialized versions and inflates a version into an object. The get and update methods report
 * which VersionType applies.
 */
using IBM.Ws.Caching.Xio.Plugins.Io;
using IBM.Ws.Caching.Serializer;

namespace IBM.Ws.Caching.Xio
{
	internal interface Versionable : ValueDataSerializer, DataSerializer
	{
		VersionType getVersion(DataObjectContext ctx, IBM.Ws.Caching.Serializer.XsDataInputStream existingDataObjectInput, IBM.Ws.Caching.Serializer.XsDataOutputStream versionDataOutput);

		VersionType updateVersion(DataObjectContext ctx, IBM.Ws.Caching.Serializer.XsDataInputStream existingDataObjectInput, IBM.Ws.Caching.Serializer.XsDataOutputStream updatedDataObjectOutput);

		bool versionEquals(DataObjectContext ctx, IBM.Ws.Caching.Serializer.XsDataInputStream versionDataInput1, IBM.Ws.Caching.Serializer.XsDataInputStream versionDataInput2);

		object inflateDataObjectVersion(DataObjectContext ctx, IBM.Ws.Caching.Serializer.XsDataInputStream versionDataInput);
	}
}
