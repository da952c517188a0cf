/*
 * Makes a tile layer whose tiles come from a shape provider built around the given render. Each
 * layer caches into its own new temp folder, which is set to be cleared on close, and the Render
 * property reads and writes through that provider.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.IO;

namespace ZALLELOR.Map {
	// **********************************************************************************************
	/// <summary>
	/// ShapeLayer Class
	/// </summary>
	public class ShapeLayer : TileLayer {
		public new ShapeProvider Provider {
			get {
				// Yields null if the base provider is not a shape provider; Render then reads null
				// and ignores sets.
				return base.Provider as ShapeProvider;
			}

			set {
				base.Provider = value;
			}
		}

		public ShapeRender Render {
			get {
				if(this.Provider != null) {
					return this.Provider.Render;
				} else {
					return null;
				}
			}

			set {
				if(this.Provider != null) {
					this.Provider.Render = value;
				}
			}
		}

		public ShapeLayer(ShapeRender oRender) {
			this.DataContext = this;
			this.Provider = new ShapeProvider {
				IsCacheEnable = true,
				CachePath = Path.GetTempPath() + Guid.NewGuid().ToString(),
				ClearCacheByClose = true,
				Render = oRender,
			};
		}
	}
}
