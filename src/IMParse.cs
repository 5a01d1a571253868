/*
 * Serves as the abstract base for instant-messaging forensics plugins, which collect chat data
 * from a device's partitions into a tree. TryParse stores the case, passes all partitions to
 * GetIMHistoryInfo and wraps the returned nodes in a TreeSource. GetIMHistoryInfo takes its nodes
 * from the abstract GetHistorys. Subclasses use the shared helpers to find account folders under
 * matching directories and to group per-account child nodes under a labelled folder node.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DORREVEX.DF.Core.DataParseService;
using DORREVEX.DF.Domain;
using DORREVEX.DF.Utility;

namespace DORREVEX.DF.Plugin.LinuxDataParse {
    /// <summary>
    /// 即时通讯取证插件
    /// </summary>
    public abstract class IMParse : AutoForensicsPlugin {

        #region 继承父类
        /// <summary>
        /// 解析操作
        /// </summary>
        public override ISource TryParse(Case caseInfo, Device device) {

            TreeSource source = new TreeSource();
            // This is set before any nodes are built, so subclass code reached through GetHistorys
            // can read the current case.
            this._caseInfo = caseInfo;
            // All partitions are passed here, whereas CreateImNode scans only OS partitions.
            source.Nodes.AddRange(GetIMHistoryInfo(device.GetAllPartitions()));
            return source;
        }
        #endregion

        #region 获取即时通信数据
        /// <summary>
        /// 获取即时通信数据
        /// </summary>
        /// <param name="osPartitions">分区</param>
        protected virtual List<DFTreeNode> GetIMHistoryInfo(IEnumerable<Partition> osPartitions) {
            var nodes = new List<DFTreeNode>();
            // GetHistorys is the only source in the base version; an override can add other nodes
            // around it.
            nodes.AddRange(GetHistorys(osPartitions));
            return nodes;
        }
        #endregion

        #region 子类共有方法
        /// <summary>
        ///  创建文件夹节点
        /// </summary>
        protected DFTreeNode CreateNode<T>(Domain.IMIdInfo num, string nodeText, Func<Domain.IMIdInfo, IEnumerable<T>> func) where T : DFTreeNode {
            // The node's children are whatever the callback returns for this account.
            DFTreeNode node = new DFTreeNode { NodeText = nodeText, ItemType = typeof(T) };
            IEnumerable<T> list = func(num);
            node.Nodes.AddRange(list);
            return node;
        }

        protected DFTreeNode CreateFileNode<T>(Domain.IMIdInfo num, string nodeText, Func<Domain.IMIdInfo, IEnumerable<T>> func) where T : DFTreeNode {
            // This matches CreateNode except that the node is marked IsFinal.
            DFTreeNode node = new DFTreeNode { NodeText = nodeText, ItemType = typeof(T), IsFinal = true };
            IEnumerable<T> list = func(num);
            node.Nodes.AddRange(list);
            return node;
        }

        protected IEnumerable<T> CreateImNode<T, K>(Device device, string excludeDirectory, IEnumerable<Tuple<string, bool>> pathsKey, Func<Domain.IMIdInfo, T> func) where T : DFTreeNode where K : IMTrailPathInfo, new() {
            ICollection<Domain.IMIdInfo> accounts = new List<Domain.IMIdInfo>();
            foreach (var item in device.GetOSPartitions()) {
                foreach (var key in pathsKey) {
                    // Entries whose flag is true are skipped; only false-flagged path keys are
                    // searched.
                    if (!key.Item2) {
                        // This is a suffix match on the full path, so any directory anywhere in
                        // the partition that ends with the key is taken.
                        IEnumerable<DORREVEX.DF.Domain.FileX> list = item.FindAll(p => p.FullPath.EndsWith(key.Item1), null);
                        if (list != null) {
                            foreach (var dir in list) {
                                // Only subdirectories are treated as accounts, and those whose
                                // path ends with excludeDirectory are dropped.
                                foreach (DORREVEX.DF.Domain.FileX n in dir.Nodes.Where(n => {
                                    DORREVEX.DF.Domain.FileX file = n as DORREVEX.DF.Domain.FileX;
                                    if (file.Type != FileItemType.Directory) {
                                        return false;
                                    }
                                    return !file.FullPath.EndsWith(excludeDirectory);
                                })) {
                                    string ucDir = GetUcUsrDirPath(n);
                                    // ID is the last backslash-separated segment, e.g.
                                    // "D:\data\12345" gives "12345"; with no backslash,
                                    // LastIndexOf returns -1 and the whole path becomes the ID.
                                    accounts.Add(new Domain.IMIdInfo {
                                        IDPath = ucDir,
                                        ID = ucDir.Substring(ucDir.LastIndexOf("\\") + 1)
                                    });
                                }
                            }
                        }
                    }
                }
            }
            // Select is deferred, so func runs for each account only when the caller enumerates;
            // duplicate accounts are kept.
            return accounts.Select(func);
        }

        /// <summary>
        /// 目录恢复
        /// </summary>
        private string GetUcUsrDirPath(DORREVEX.DF.Domain.FileX dir) {
            // Paths beginning with "*" go through FileRecovery.RecoveryDir; others are returned
            // unchanged.
            return dir.FullPath.StartsWith(@"*") == false ? dir.FullPath : FileRecovery.RecoveryDir(dir);
        }
        #endregion

        #region 子类实现
        /// <summary>
        /// 获取即时通信记录
        /// </summary>
        protected abstract IEnumerable<DFTreeNode> GetHistorys(IEnumerable<Partition> partitions);
        #endregion
    }
}
