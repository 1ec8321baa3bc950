using System;

namespace DralaNo.UserControls
{
    /// <summary>
    /// 장치 상태 정보
    /// </summary>
    public readonly struct DetectedDeviceState : IEquatable<DetectedDeviceState>
    {
        /// <summary>
        /// 도킹 상태
        /// </summary>
        public DockKind Dock { get; }

        /// <summary>
        /// 악세서리 장착 상태
        /// </summary>
        public AccessoryKind Accessory { get; }

        /// <summary>
        /// 상태 생성
        /// </summary>
        public DetectedDeviceState(DockKind dock, AccessoryKind accessory)
        {
            // The struct is readonly, so these two assignments are the only place its state is
            // set. Equals and GetHashCode read exactly these two properties; any new field must be
            // added to both.
            Dock = dock;
            // A default instance skips this constructor, leaving both enums at zero.
            Accessory = accessory;
        }

        /// <summary>
        /// 동등성 비교
        /// </summary>
        public bool Equals(DetectedDeviceState other)
            => Dock == other.Dock && Accessory == other.Accessory;

        /// <summary>
        /// 객체 동등성 비교
        /// </summary>
        public override bool Equals(object? obj)
            => obj is DetectedDeviceState other && Equals(other);

        /// <summary>
        /// 해시 코드
        /// </summary>
        public override int GetHashCode()
            => ((int)Dock * 397) ^ (int)Accessory;
    }
}
