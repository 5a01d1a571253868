/*
 * Checks IMParse through TestParse and TestTrail: that TryParse hands the case and every partition
 * to GetHistorys, which accounts CreateImNode picks from real folders, what CreateNode and
 * CreateFileNode build, and that GetBrowserTraiPath reuses one TestTrail. Folder writes a
 * temporary tree, reads it into a Partition and deletes it, so each test then works from memory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DORREVEX.DF.Core.DataParseService;
using DORREVEX.DF.Domain;
using Xunit;

namespace DORREVEX.DF.Plugin.LinuxDataParse.Tests {
    public class TestTrail : IMTrailPathInfo {
        /// <summary>
        /// Counts calls on this instance, so the number at the end of each path shows whether a new
        /// TestTrail was made.
        /// </summary>
        private int calls;

        protected override string GetTraiPath(string diskPath, string userName, EnumOSType osType) {
            return diskPath + "\\" + userName + "\\" + osType + ++calls;
        }
    }

    public class TestParse : IMParse {
        public Case SeenCase;

        protected override IEnumerable<DFTreeNode> GetHistorys(IEnumerable<Partition> partitions) {
            // Records _caseInfo so the test can see that the case was stored by the time this
            // runs.
            SeenCase = _caseInfo;
            return partitions.SelectMany(p => p.FindAll(f => true, null));
        }

        public IEnumerable<string> Accounts(Device device, params Tuple<string, bool>[] keys) {
            return CreateImNode<DFTreeNode, TestTrail>(device, "shared", keys, id => new DFTreeNode { NodeText = id.ID + " " + id.IDPath }).Select(n => n.NodeText);
        }

        public DFTreeNode[] Nodes(IMIdInfo id) {
            Func<IMIdInfo, IEnumerable<FileX>> func = i => new[] { new FileX { NodeText = i.ID } };
            return new[] { CreateNode(id, "chats", func), CreateFileNode(id, "files", func) };
        }
    }

    public class IMParseTests {
        private static Partition Folder(bool isOS, params string[] paths) {
            string root = Directory.CreateTempSubdirectory().FullName;
            foreach (string path in paths) {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(root, path)));
                // A path ending in "/" names a folder. The parent of "root/home/.chat/111/" is
                // that folder itself, so only the folder is made; other paths get their parent
                // folder and an empty file.
                if (!path.EndsWith("/")) {
                    File.WriteAllText(Path.Combine(root, path), "");
                }
            }
            Partition partition = new Partition(root, isOS);
            // Partition reads the whole tree in its constructor, so the folder can be removed at
            // once.
            Directory.Delete(root, true);
            return partition;
        }

        [Fact]
        public void TryParseGivesTheNodesOfEveryPartitionAndKeepsTheCase() {
            Case caseInfo = new Case();
            TestParse plugin = new TestParse();
            // The second partition is not an OS one, yet its "b" is expected, so all partitions
            // reach GetHistorys.
            ISource source = plugin.TryParse(caseInfo, new Device(Folder(true, "a"), Folder(false, "b")));
            Assert.Equal(new[] { "a", "b" }, ((TreeSource)source).Nodes.Select(n => n.NodeText));
            Assert.Same(caseInfo, plugin.SeenCase);
        }

        [Fact]
        public void CreateImNodeFindsEachAccountFolderAndRecoversDeletedOnes() {
            Device device = new Device(
                Folder(true, "home/.chat/111/", "home/.chat/*222/m.db", "home/.chat/shared/", "home/.chat/notes.txt", "home/.skip/333/"),
                Folder(false, "home/.chat/444/"),
                Folder(true, "other"));
            IEnumerable<string> accounts = new TestParse().Accounts(device, Tuple.Create(@"\.chat", false), Tuple.Create(@"\.skip", true));
            // Only 111 and 222 are expected: "*222" comes back without its star, while "shared",
            // notes.txt, 333, 444 on the non-OS partition and the partition with no home are left
            // out. OrderBy removes any dependence on order.
            Assert.Equal(new[] { @"111 \home\.chat\111", @"222 \home\.chat\222" }, accounts.OrderBy(a => a));
        }

        [Fact]
        public void CreateNodeAndCreateFileNodeGroupTheItemsOfAnAccount() {
            DFTreeNode[] nodes = new TestParse().Nodes(new IMIdInfo { ID = "111" });
            Assert.Equal(new[] { "chats", "files" }, nodes.Select(n => n.NodeText));
            Assert.All(nodes, n => Assert.Equal(typeof(FileX), n.ItemType));
            Assert.All(nodes, n => Assert.Equal("111", Assert.Single(n.Nodes).NodeText));
            // Only the node from CreateFileNode is expected to be final.
            Assert.Equal(new[] { false, true }, nodes.Select(n => n.IsFinal));
        }

        [Fact]
        public void GetBrowserTraiPathUsesOneSharedInstance() {
            // "Linux1" then "Windows2" means both calls used one TestTrail, whose count went from
            // 1 to 2.
            Assert.Equal(@"C:\bob\Linux1", IMTrailPathInfo.GetBrowserTraiPath<TestTrail>("C:", "bob", EnumOSType.Linux));
            Assert.Equal(@"C:\bob\Windows2", IMTrailPathInfo.GetBrowserTraiPath<TestTrail>("C:", "bob", EnumOSType.Windows));
        }
    }
}
