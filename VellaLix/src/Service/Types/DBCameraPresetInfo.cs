/*
 * One stored camera preset: pan, tilt and zoom offsets, all 0 by default, plus the path of a
 * snapshot taken at that position.
 */
namespace VellaLix.Service.Types
{
    public class DBCameraPresetInfo
    {
        public int mCameraPanPos = 0; // 相机左右方向偏移
        public int mCameraTiltPos = 0; // 相机上下方向偏移
        public int mCameraZoomPos = 0; // 相机远近聚焦方向偏移
        public string mCurPosImageCapturePath = string.Empty; // 预索引位置截图文件存储位置

        /// <summary>
        /// Prints the three offsets but omits the snapshot path.
        /// </summary>
        public override string ToString()
        {

            return "DBCameraPresetInfo, Pan:" + mCameraPanPos + ", Tilt: " + mCameraTiltPos + ", zoom: " + mCameraZoomPos;
        }
    }
}
