// Stand-in for the forensic host that loads the plug-ins: only what they call. A Partition is read
// from a folder of this machine in place of an evidence image.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DORREVEX.DF.Domain;

namespace DORREVEX.DF.Core.DataParseService {
    public interface ISource {
    }

    public class TreeSource : ISource {
        public List<DFTreeNode> Nodes { get; } = new List<DFTreeNode>();
    }

    public abstract class AutoForensicsPlugin {
        protected Case _caseInfo;

        public abstract ISource TryParse(Case caseInfo, Device device);
    }
}

namespace DORREVEX.DF.Domain {
    public class Case {
    }

    public class IMIdInfo {
        public string ID { get; set; }
        public string IDPath { get; set; }
    }

    public enum EnumOSType { Linux, Windows }

    public enum FileItemType { File, Directory }

    public class DFTreeNode {
        public string NodeText { get; set; }
        public Type ItemType { get; set; }
        public bool IsFinal { get; set; }
        public List<DFTreeNode> Nodes { get; } = new List<DFTreeNode>();
    }

    public class FileX : DFTreeNode {
        public string FullPath { get; set; }
        public FileItemType Type { get; set; }
    }

    /// <summary>
    /// Paths are joined with backslashes from the root; a name beginning with "*" is a deleted entry,
    /// whose path and those of all below it begin with "*".
    /// </summary>
    public class Partition {
        private readonly List<FileX> files = new List<FileX>();

        public Partition(string folder, bool isOS) {
            IsOS = isOS;
            Read(folder, "", new FileX());
        }

        public bool IsOS { get; }

        /// <summary>
        /// Every entry that matches, or null where none does; option is not read here.
        /// </summary>
        public IEnumerable<FileX> FindAll(Func<FileX, bool> match, object option) {
            List<FileX> found = files.Where(match).ToList();
            return found.Count == 0 ? null : found;
        }

        private void Read(string folder, string path, FileX parent) {
            foreach (FileSystemInfo entry in new DirectoryInfo(folder).EnumerateFileSystemInfos()) {
                string name = entry.Name.TrimStart('*');
                string star = path.StartsWith("*") || name != entry.Name ? "*" : "";
                FileX file = new FileX {
                    NodeText = name,
                    FullPath = star + path.TrimStart('*') + "\\" + name,
                    Type = entry is DirectoryInfo ? FileItemType.Directory : FileItemType.File
                };
                parent.Nodes.Add(file);
                files.Add(file);
                if (file.Type == FileItemType.Directory) {
                    Read(entry.FullName, file.FullPath, file);
                }
            }
        }
    }

    public class Device {
        private readonly Partition[] partitions;

        public Device(params Partition[] partitions) {
            this.partitions = partitions;
        }

        public IEnumerable<Partition> GetAllPartitions() {
            return partitions;
        }

        public IEnumerable<Partition> GetOSPartitions() {
            return partitions.Where(p => p.IsOS);
        }
    }
}

namespace DORREVEX.DF.Utility {
    public static class FileRecovery {
        /// <summary>
        /// Takes the "*" off the paths of a deleted directory and all below it; gives its path.
        /// </summary>
        public static string RecoveryDir(FileX dir) {
            dir.FullPath = dir.FullPath.TrimStart('*');
            foreach (FileX file in dir.Nodes) {
                RecoveryDir(file);
            }
            return dir.FullPath;
        }
    }
}
