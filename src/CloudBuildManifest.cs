/*
 * Serializable holder for build metadata: commit, branch, build number, start time, project and
 * bundle IDs, editor and Xcode versions, and target name.
 */
using UnityEngine;

//CloudBuildの各ステージ実行時に注入されるオブジェクト
[System.Serializable]
public class CloudBuildManifest
{
	[SerializeField]
	public string scmCommitId;
	[SerializeField]
	public string scmBranch;
	[SerializeField]
	public string buildNumber;
	[SerializeField]
	public string buildStartTime;
	[SerializeField]
	public string projectId;
	[SerializeField]
	public string bundleId;
	[SerializeField]
	public string unityVersion;
	[SerializeField]
	public string xcodeVersion;
	[SerializeField]
	public string cloudBuildTargetName;
}
