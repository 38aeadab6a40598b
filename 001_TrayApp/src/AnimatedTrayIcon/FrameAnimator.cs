/*
 * Shows either a fixed Icon or a Bitmap in a NotifyIcon, and plays a multi-frame Bitmap by
 * swapping per-frame icons on a WinForms Timer. Setting Bitmap calls preload, which turns each
 * frame into an Icon with its delay once and caches the list per Bitmap object. The Tick handler
 * then steps loadTablePos through that list. Each setter clears the other source and stops the
 * timer, so only one source drives the tray icon.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace AnimatedTrayIcon {
    //アイコンを順次再生するクラス（GDI+ の制限に掛かり難くするため）
    class FrameAnimator {
        private Icon icon;
        private Bitmap bitmap;
        private NotifyIcon notifyIcon;
        private Timer timer;
        /// <summary>
        /// Frame lists keyed by Bitmap instance, so showing an animation again reuses its icons
        /// instead of converting the frames again.
        /// </summary>
        private Dictionary<Bitmap, List<KeyValuePair<Icon, int>>> holder = new Dictionary<Bitmap, List<KeyValuePair<Icon, int>>>();
        private List<KeyValuePair<Icon, int>> loadTable;
        private int loadTablePos;
        /// <summary>
        /// Handle of the icon made for the last single-frame Bitmap, kept so it can be destroyed
        /// when the next one replaces it.
        /// </summary>
        private IntPtr hicon = IntPtr.Zero;

        [DllImport("user32.dll")]
        private static extern bool DestroyIcon(IntPtr hIcon);

        //コンストラクタ
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal FrameAnimator(NotifyIcon notifyIcon) {
            this.notifyIcon = notifyIcon;
            this.timer = new Timer();
            this.timer.Tick += myOnTimer;
        }

        //アイコン
        internal Icon Icon {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                return this.icon;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set {
                // bitmap および icon の設定はどちらか一方のみをサポートする
                if (this.bitmap != null || this.icon != value) {
                    this.timer.Stop();
                    this.loadTable = null;
                    this.bitmap = null;
                    this.icon = value;
                    this.notifyIcon.Icon = this.icon;
                }
            }
        }

        //ビットマップ
        internal Bitmap Bitmap {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                return this.bitmap;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set {
                // bitmap および icon の設定はどちらか一方のみをサポートする
                if (this.icon != null || this.bitmap != value) {
                    this.timer.Stop();
                    this.icon = null;
                    this.bitmap = value;
                    this.preload();
                    // preload leaves loadTable null for a single-frame image, which takes the else
                    // branch and shows one icon made from the whole Bitmap.
                    if (this.loadTable != null) {
                        // アニメーションする
                        this.loadTablePos = 0;
                        this.notifyIcon.Icon = this.loadTable[this.loadTablePos].Key;
                        this.timer.Interval = this.loadTable[this.loadTablePos].Value;
                        this.timer.Start();
                    } else {
                        // アニメーションしない等
                        IntPtr oldHicon = this.hicon;
                        this.hicon = this.bitmap.GetHicon();
                        this.notifyIcon.Icon = Icon.FromHandle(this.hicon);
                        // The old handle is released only after the NotifyIcon has been switched
                        // to the new icon.
                        if (oldHicon != IntPtr.Zero && Environment.OSVersion.Platform == PlatformID.Win32NT) { DestroyIcon(oldHicon); }
                    }
                }
            }
        }

        //タイマー
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void myOnTimer(object sender, EventArgs e) {
            if (this.loadTable != null) {
                // アニメーションする
                this.loadTablePos++;
                // Wraps to frame 0 after the last frame, so the animation loops; each tick sets
                // the interval to the delay of the frame now shown.
                if (this.loadTablePos >= this.loadTable.Count) { this.loadTablePos = 0; }
                this.notifyIcon.Icon = this.loadTable[this.loadTablePos].Key;
                this.timer.Interval = this.loadTable[this.loadTablePos].Value;
            }
        }

        //プリロード
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void preload() {
            this.loadTable = null;

            // A cache hit fills loadTable from holder; a miss leaves it null until a multi-frame
            // image builds a new list.
            if (!this.holder.TryGetValue(this.bitmap, out this.loadTable)) {
                // アニメーションする画像かどうか
                FrameDimension dim = new FrameDimension(this.bitmap.FrameDimensionsList[0]);
                int cnt = this.bitmap.GetFrameCount(dim);
                if (cnt <= 1) { return; }
                this.loadTable = new List<KeyValuePair<Icon, int>>(cnt);
                // 待ち時間情報
                PropertyItem frameDelays = this.bitmap.GetPropertyItem(20736);

                for (int i = 0; i < cnt; i++) {
                    this.bitmap.SelectActiveFrame(dim, i);
                    // Delays are read as consecutive 32-bit integers, one per frame, times 10 for
                    // milliseconds; a missing entry or non-positive value gives 100 ms. Example:
                    // raw 5, 0 and 20 give 50, 100 and 200 ms.
                    int delay = (frameDelays != null && i * 4 + 3 < frameDelays.Len) ? BitConverter.ToInt32(frameDelays.Value, i * 4) * 10 : 100;
                    if (delay <= 0) { delay = 100; }
                    this.loadTable.Add(new KeyValuePair<Icon, int>(Icon.FromHandle(this.bitmap.GetHicon()), delay));
                }

                this.holder[this.bitmap] = this.loadTable;
            }

            this.loadTablePos = 0;
        }

    }
}
