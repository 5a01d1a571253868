/*
 * Reads a local folder as one OS partition, finds the chat accounts of the user named on the
 * command line and prints the resulting tree. ChatTrail gives the folder that ChatParse passes to
 * CreateImNode as its one search key. Each account found becomes a node whose "Messages" child
 * gathers that account's files from the partitions given to GetHistorys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DORREVEX.DF.Core.DataParseService;
using DORREVEX.DF.Domain;
using DORREVEX.DF.Plugin.LinuxDataParse;

namespace Example {
    /// <summary>
    /// The chat folder in a user's home.
    /// </summary>
    public class ChatTrail : IMTrailPathInfo {
        protected override string GetTraiPath(string diskPath, string userName, EnumOSType osType) {
            // With an empty diskPath, user "bob" gives "\home\bob\.chat", the same root-relative
            // backslash form that Partition uses for FullPath.
            return diskPath + @"\home\" + userName + @"\.chat";
        }
    }

    /// <summary>
    /// One node per chat account, holding the account's files.
    /// </summary>
    public class ChatParse : IMParse {
        private readonly Device device;
        private readonly string user;

        public ChatParse(Device device, string user) {
            this.device = device;
            this.user = user;
        }

        protected override IEnumerable<DFTreeNode> GetHistorys(IEnumerable<Partition> partitions) {
            var keys = new[] { Tuple.Create(IMTrailPathInfo.GetBrowserTraiPath<ChatTrail>("", user, EnumOSType.Linux), false) };
            // The trailing backslash in the filter keeps account "11" from taking the files of
            // account "111". FindAll gives null where nothing matches, so the empty list keeps
            // SelectMany working.
            return CreateImNode<DFTreeNode, ChatTrail>(device, "shared", keys, id => CreateNode(id, id.ID, num => new[] {
                CreateFileNode(num, "Messages", n => partitions.SelectMany(p =>
                    p.FindAll(f => f.Type == FileItemType.File && f.FullPath.StartsWith(n.IDPath + @"\"), null) ?? new List<FileX>()))
            }));
        }
    }

    /// <summary>
    /// Does the host's part: reads a folder as a device, runs the plug-in and prints its tree.
    /// </summary>
    public static class Program {
        public static void Main(string[] args) {
            Device device = new Device(new Partition(args[0], true));
            // args[0] is the folder and args[1] the user. The result is cast to TreeSource to
            // reach its nodes.
            TreeSource source = (TreeSource)new ChatParse(device, args[1]).TryParse(new Case(), device);
            Print(source.Nodes, "");
        }

        private static void Print(IEnumerable<DFTreeNode> nodes, string indent) {
            foreach (DFTreeNode node in nodes) {
                // Nodes with no ItemType print only their text. Each level below is indented two
                // more spaces.
                Console.WriteLine(indent + node.NodeText + (node.ItemType == null ? "" : " (" + node.ItemType.Name + ", final: " + node.IsFinal + ")"));
                Print(node.Nodes, indent + "  ");
            }
        }
    }
}
