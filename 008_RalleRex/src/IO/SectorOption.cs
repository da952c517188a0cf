/*
 * Holds the three per-sector processing choices (compression, checksum and encryption) and raises
 * PropertyChanged with the property name on every assignment, so a bound view can follow edits.
 * Static presets hand out a fresh instance on each read, and the copy constructor takes over all
 * three values from another instance.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;

namespace RalleRex.IO
{
    [DebuggerDisplay("Zip.{ZipType,nq}/Crypt.{CryptType,nq}/Crc.{CrcType,nq}")]
    public sealed class SectorOption : INotifyPropertyChanged
    {
        #region Event

        /// <summary>
        /// PropertyChanged 처리기
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// PropertyChanged 캐치 함수
        /// </summary>
        /// <param name="szPropertyName">변경 속성명</param>
        public void NotifyPropertyChanged(string szPropertyName)
        {
            // Without subscribers the event is null, so this check avoids a
            // NullReferenceException.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(szPropertyName));
        }

        #endregion

        #region Prop

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private SectorZips mZipType;
        /// <summary>
        /// 압축 형식을 가져오거나 확인합니다
        /// </summary>
        public SectorZips ZipType
        {
            get { return mZipType; }
            // The event is raised even when the new value equals the old one.
            set
            {
                mZipType = value;
                NotifyPropertyChanged("ZipType");
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private SectorCrcs mCrcType;
        /// <summary>
        /// 검증 형식을 가져오거나 확인합니다
        /// </summary>
        public SectorCrcs CrcType
        {
            get { return mCrcType; }
            set
            {
                mCrcType = value;
                NotifyPropertyChanged("CrcType");
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private SectorCrypts mCryptType;
        /// <summary>
        /// 암호화 형식을 가져오거나 확인합니다
        /// </summary>
        public SectorCrypts CryptType
        {
            get { return mCryptType; }
            set
            {
                mCryptType = value;
                NotifyPropertyChanged("CryptType");
            }
        }

        /// <summary>
        /// Each get builds a new object, so changing the returned options never alters what the
        /// next caller of this or any other preset receives.
        /// </summary>
        public static SectorOption DefaultSaveFile
        {
            get
            {
                return new SectorOption()
                {
                    ZipType = SectorZips.GZip,
                    CrcType = SectorCrcs.None,
                    CryptType = SectorCrypts.NibbleXOR
                };
            }
        }

        /// <summary>
        /// Differs from the save-file preset by leaving data uncompressed and choosing the
        /// invert-rotate cipher instead.
        /// </summary>
        public static SectorOption DefaultInternal
        {
            get
            {
                return new SectorOption()
                {
                    ZipType = SectorZips.None,
                    CrcType = SectorCrcs.None,
                    CryptType = SectorCrypts.InvertRotate
                };
            }
        }

        public static SectorOption DefaultPublic
        {
            get
            {
                return new SectorOption()
                {
                    ZipType = SectorZips.None,
                    CrcType = SectorCrcs.None,
                    CryptType = SectorCrypts.None
                };
            }
        }

        #endregion

        #region Func

        /// <summary>
        /// Leaves every field at its enum's default value until the presets or setters fill them
        /// in.
        /// </summary>
        public SectorOption() { }

        /// <summary>
        /// Copies through the setters, so each field raises PropertyChanged, though a new instance
        /// has no handlers yet; a null argument throws NullReferenceException.
        /// </summary>
        public SectorOption(SectorOption oOption) : this()
        {
            ZipType = oOption.ZipType;
            CrcType = oOption.CrcType;
            CryptType = oOption.CryptType;
        }

        #endregion
    }
}
