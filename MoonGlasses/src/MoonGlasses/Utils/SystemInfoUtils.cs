/*
 * Collects hardware details as string dictionaries. CPU and memory-module properties come from
 * WMI, GPU adapters from DXGI, and size and free space from local drives. WMI rows pass through
 * one helper that turns each object into a map from property name to text, and the CPU and memory
 * readers then drop identifying fields. Each GPU entry joins the adapter description with a driver
 * version read through reflection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management;
using HarmonyLib;
using JeremyAnsel.DirectX.Dxgi;

namespace MoonGlasses.Utils;

public static class SystemInfoUtils
{
    private static List<Dictionary<string, string>> GetSystemInfo(string query)
    {
        using var searcher = new ManagementObjectSearcher(query);
        using var results = searcher.Get();
        // Each object becomes its own dictionary and is disposed once its properties are copied,
        // and a null value is stored as a null string. ToList runs the query to completion before
        // the searcher and results are disposed.
        return results.Cast<ManagementObject>().Select(obj =>
        {
            using (obj)
                return obj.Properties.Cast<PropertyData>().ToDictionary(
                    prop => prop.Name,
                    prop => prop.Value?.ToString());
        }).ToList();
    }

    public static Dictionary<string, string> GetCpuInfo()
    {
        // Only the first processor row is kept. No rows gives an empty dictionary, and Remove on a
        // key that is absent does nothing.
        var cpuInfo = GetSystemInfo("SELECT * FROM Win32_Processor").FirstOrDefault() ?? [];
        cpuInfo.Remove("SystemName");
        cpuInfo.Remove("SerialNumber");
        cpuInfo.Remove("DeviceID");
        return cpuInfo;
    }

    /// <summary>
    /// Each memory module becomes an entry named by its position in the query results (Bank0, Bank1
    /// and so on), with its serial number removed.
    /// </summary>
    public static Dictionary<string, Dictionary<string, string>> GetMemoryInfo() =>
        GetSystemInfo("SELECT * FROM Win32_PhysicalMemory").Select((bank, index) =>
        {
            bank.Remove("SerialNumber");
            return new KeyValuePair<string, Dictionary<string, string>>($"Bank{index}", bank);
        }).ToDictionary(kvp => kvp.Key, kvp => kvp.Value);

    public static List<Dictionary<string, string>> GetGpuInfo()
    {
        var gpuInfo = new List<Dictionary<string, string>>();
        var dxgiFactory = DxgiFactory.Create();
        var adapters = dxgiFactory.EnumAdapters();

        foreach (var adapter in adapters)
        {
            var desc = adapter.Description;
            var driverVersion = GetGpuDriverVersion(adapter);
            // Memory sizes are integer-divided down to whole MiB. For example, 8,589,934,592 bytes
            // shows as 8192, and anything under 1 MiB shows as 0.
            gpuInfo.Add(new Dictionary<string, string>
            {
                ["Description"] = desc.AdapterDescription,
                ["VendorId"] = desc.VendorId.ToString(),
                ["DeviceId"] = desc.DeviceId.ToString(),
                ["SubSysId"] = desc.SubSysId.ToString(),
                ["Revision"] = desc.Revision.ToString(),
                ["DedicatedVideoMemoryMB"] = (desc.DedicatedVideoMemory / (1024ul * 1024ul)).ToString(),
                ["DedicatedSystemMemoryMB"] = (desc.DedicatedSystemMemory / (1024ul * 1024ul)).ToString(),
                ["SharedSystemMemoryMB"] = (desc.SharedSystemMemory / (1024ul * 1024ul)).ToString(),
                ["Luid"] = desc.AdapterLuid.ToString(),
                ["DriverVersion"] = driverVersion,
            });
        }

        return gpuInfo;
    }

    private static string GetGpuDriverVersion(DxgiAdapter adapter)
    {
        var adapterHandle = adapter.Handle;
        var method = adapterHandle.GetType().Method("CheckInterfaceSupport");
        if (method is null) return null;

        var interfaceGuid = new Guid("54ec77fa-1377-44e6-8c32-88fd5f44c84c");
        var umdVersion = new object[] { interfaceGuid, null };
        // Invoke writes the out argument back into the second array slot, which is why the array
        // is kept and read afterwards.
        var success = (bool)method.Invoke(adapterHandle, umdVersion);
        if (!success) return null;

        // Parse the 64-bit UMD version: [16-bit major][16-bit minor][16-bit revision][16-bit build]
        var version = (long)umdVersion[1];
        // Each 16-bit field is shifted down and masked; for example, 0x001E000F00121234 gives
        // 30.15.18.4660.
        var major = (int)((version >> 48) & 0xFFFF);
        var minor = (int)((version >> 32) & 0xFFFF);
        var revision = (int)((version >> 16) & 0xFFFF);
        var build = (int)(version & 0xFFFF);
        return $"{major}.{minor}.{revision}.{build}";
    }

    public static Dictionary<string, Dictionary<string, string>> GetDriveInfo()
    {
        var driveInfo = new Dictionary<string, Dictionary<string, string>>();
        foreach (var drive in DriveInfo.GetDrives())
        {
            // Skip optical and network drives
            if (drive.DriveType is DriveType.CDRom or DriveType.Network)
            {
                continue;
            }

            try
            {
                if (drive.IsReady)
                {
                    // Sizes are in GiB rounded to two places; for example, 536,870,912,000 bytes
                    // gives 500. Drives that are not ready, or that throw, get placeholder text
                    // instead.
                    var totalSizeGB = Math.Round(drive.TotalSize / 1024.0 / 1024.0 / 1024.0, 2);
                    var freeSpaceGB = Math.Round(drive.AvailableFreeSpace / 1024.0 / 1024.0 / 1024.0, 2);
                    driveInfo[drive.Name] = new Dictionary<string, string>
                    {
                        { "TotalSizeGB", totalSizeGB.ToString() },
                        { "FreeSpaceGB", freeSpaceGB.ToString() },
                    };
                }
                else
                {
                    driveInfo[drive.Name] = new Dictionary<string, string>
                    {
                        { "TotalSizeGB", "Not Ready" },
                        { "FreeSpaceGB", "Not Ready" }
                    };
                }
            }
            catch (Exception)
            {
                // Handle potential access exceptions for certain drives
                driveInfo[drive.Name] = new Dictionary<string, string>
                {
                    { "TotalSizeGB", "Error" },
                    { "FreeSpaceGB", "Error" }
                };
            }
        }

        return driveInfo;
    }
}
