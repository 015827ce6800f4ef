/*
 * Builds CamTableData from a cam profile. CreateWithoutPoints copies the profile's name, index,
 * absolute/relative modes, periodic flag and interpolation type, and sets Length from the table
 * point count. Create adds the master and slave values as two parallel arrays.
 */
using RennoLix.KINGSTAR.ProjectLoader;
using RennoLix.KINGSTAR.ChartControls.CamChart;
using System;
using System.IO;
using System.Linq;

namespace RennoLix.KINGSTAR.TuningCore
{
    /// <summary>
    /// Cam table data made from a cam profile. ProjectLoader's CamTableDataExtensions names, writes
    /// and reads the table's position file.
    /// </summary>
    public static class CamTableDataExtensions
    {
        public static CamTableData Create(this ICamProfile camProfile)
        {
            var data = CreateWithoutPoints(camProfile);
            // Both arrays are read from the same TablePoints sequence in the same order, so
            // XValues[i] and YValues[i] describe one point and both arrays have Length elements.
            data.XValues = camProfile.ChartPointRepository.TablePoints.Select(a => a.MasterValue).ToArray();
            data.YValues = camProfile.ChartPointRepository.TablePoints.Select(a => a.SlaveValue).ToArray();
            return data;
        }

        public static CamTableData CreateWithoutPoints(this ICamProfile camProfile)
        {
            var data = new CamTableData
            {
                Name = camProfile.Name,
                Index = camProfile.Index,
                MasterAbsolute = camProfile.CamTablePositionMode.IsMasterAbsolute,
                SlaveAbsolute = camProfile.CamTablePositionMode.IsSlaveAbsolute,
                Periodic = camProfile.IsPeriodic,
                InterpolationType = camProfile.InterpolationType,
                Length = camProfile.ChartPointRepository.TablePoints.Count
            };

            return data;
        }
    }
}
