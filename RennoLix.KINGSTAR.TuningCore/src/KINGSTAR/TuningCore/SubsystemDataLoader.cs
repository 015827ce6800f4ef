/*
 * Loads a saved project in two passes. First the XML file is parsed, checked for version and
 * deserialized into SubsystemData. Then each cam table's positions are read from binary files in
 * the CamTables folder beside the project file. Version and cam-file problems surface as
 * KsException: errNoFile for unreadable content, errFileVersionNotSupported for a major version
 * mismatch.
 */
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Class;
using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using System.Xml.Linq;

namespace RennoLix.KINGSTAR.TuningCore
{
    public static class SubsystemDataLoader
    {
        public static SubsystemData Load( string projectFilePath )
        {
            var subsystemData = loadSubsystemXml( projectFilePath );
            // The folder name comes from SubsystemDataSaver, so a project file in folder P is
            // paired with P\CamTables.
            loadCamTablePositions( subsystemData, Path.Combine( Path.GetDirectoryName( projectFilePath ), SubsystemDataSaver.CAM_TABLE_DATA_DIR ) );

            return subsystemData;
        }

        private static SubsystemData loadSubsystemXml( string projectFilePath )
        {
            string xmlAll;
            // The whole file is read into one string because it is parsed twice, once for the
            // version and once by XmlSerializer.
            using ( var stream = File.OpenRead( projectFilePath ) )
            using ( var reader = new StreamReader( stream ) )
            {
                xmlAll = reader.ReadToEnd();
            }
            Version loadedVersion;
            try
            {
                // Single throws unless exactly one Version element exists anywhere in the tree;
                // that case, a malformed version string and bad XML all become errNoFile.
                loadedVersion = new Version( XElement.Parse( xmlAll ).Descendants( "Version" ).Single().Value );
            }
            catch (Exception e)
            {
                throw new KsException( KsError.errNoFile, e );
            }
            // Only the major parts are compared, so a file with any minor, patch or build under
            // the same major loads.
            if ( loadedVersion.Major != Version.Parse( VersionInternal.ProductVersion.VERSION ).Major )
            {
                throw new KsException( KsError.errFileVersionNotSupported );
            }

            var serializer = new XmlSerializer( typeof( SubsystemData ) );
            var subsystemData =  serializer.Deserialize( new StringReader(xmlAll) ) as SubsystemData;
            //v4.1 属性ConnectionTimeoutSecond是新加的，导入旧项目需要设置一个默认值
            if( loadedVersion < new Version( 4, 1 ) )
                subsystemData.ConnectionTimeoutSecond = 30;

            return subsystemData;
        }

        private static void loadCamTablePositions( SubsystemData subsystemData, string camDirectoryPath )
        {
            if ( !Directory.Exists( camDirectoryPath ) ) return; // If CamTableData does not exist, simply ignore.

            var files = Directory.GetFiles( camDirectoryPath );
            foreach ( var path in files )
            {
                var fileName = Path.GetFileName( path );
                if ( !fileName.IsCamTableBinFile() ) continue;
                try
                {
                    // A bin file whose index matches no cam table, or more than one, makes Single
                    // throw, and then the whole load fails with errNoFile.
                    var index = fileName.GetCamTableIndex();
                    var camData = subsystemData.CamTables.Single( a => a.Index == index );
                    using ( var stream = File.OpenRead( path ) )
                        camData.ReadPositions( stream );
                }
                catch (Exception e)
                {
                    throw new KsException( KsError.errNoFile, e );
                }
            }
        }
    }
}
