/*
 * Saves a project as the counterpart of SubsystemDataLoader: first the XML file at the given path,
 * then one binary positions file per cam table in a CamTables folder beside it. CAM_TABLE_DATA_DIR
 * is the folder name that both classes use, so changing it moves where both look.
 */
using RennoLix.KINGSTAR.ProjectLoader;
using RennoLix.KINGSTAR.Base;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace RennoLix.KINGSTAR.TuningCore
{
    public static class SubsystemDataSaver
    {
        public const string CAM_TABLE_DATA_DIR = "CamTables";

        public static void Save( this SubsystemData subsystemData, string projectFilePath )
        {
            var projectDir = Path.GetDirectoryName( projectFilePath );
            // GetDirectoryName returns an empty string for a bare file name, and creating a
            // directory with an empty name throws, so the path needs a directory part.
            if ( !Directory.Exists( projectDir ) )
                Directory.CreateDirectory( projectDir );

            saveSubsystemXml( subsystemData, projectFilePath );

            var camDirPath = Path.Combine( projectDir, CAM_TABLE_DATA_DIR );
            if( !Directory.Exists( camDirPath ) )
                Directory.CreateDirectory( camDirPath );
            // Old bin files are removed first so that none remain for deleted tables, since the
            // loader fails on a bin file with no matching table.
            deleteCamTableBinFiles( camDirPath );
            saveCamTablePositions( subsystemData.CamTables, camDirPath );
        }

        private static void saveSubsystemXml( SubsystemData subsystemData, string filePath )
        {
            // Serializing into memory first means a serializer exception happens before the file
            // is opened, leaving any existing file untouched. Flush pushes the writer's buffer
            // into the stream before ToArray reads it.
            using ( var stream = new MemoryStream() )
            using ( var writer = new StreamWriter( stream ) )
            {
                var serializer = new XmlSerializer( typeof( SubsystemData ) );
                serializer.Serialize( writer, subsystemData );
                writer.Flush();

                File.WriteAllBytes( filePath, stream.ToArray() );
            }
        }

        private static void deleteCamTableBinFiles( string camDirPath )
        {
            var files = Directory.GetFiles( camDirPath ).Where( a => Path.GetFileName( a ).IsCamTableBinFile() ).ToList();
            files.ForEach( filePath => File.Delete( filePath ) );
        }

        private static void saveCamTablePositions( List<CamTableData> camTables, string camDirPath )
        {
            // A null list returns here after the old bin files have already been deleted, which
            // leaves no positions on disk.
            if ( camTables == null ) return;

            if ( !Directory.Exists( camDirPath ) )
                Directory.CreateDirectory( camDirPath );

            foreach ( var camTable in camTables )
            {
                using ( var stream = new FileStream( Path.Combine( camDirPath, camTable.GetPositionBinFileName() ), FileMode.Create ) )
                using ( var writer = new BinaryWriter( stream ) )
                {
                    camTable.WritePositions( writer );
                }
            }
        }
    }
}
