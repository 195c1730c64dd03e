/*
 * Draws a line grid with GL in the XZ plane at height 0 after the camera renders, but only between
 * a ShowGridMessage and a HideGridMessage. Its size and X origin come from the own park's cell
 * data whenever a ParkMessage or ParkResizeMessage arrives, widened by the Inspector modifiers.
 * The Z origin is the Inspector value startZ. Unity calls OnPostRender only on scripts attached to
 * a camera.
 */
using UnityEngine;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Quatatia.GridOverlay;

public class GridOverlay : MonoBehaviour
{
	public bool showSub = false;
	public bool showMain = true;
	/// <summary>
	/// Grid extents in world units: cell_width or cell_height plus the matching modifier.
	/// </summary>
	int gridSizeX;
	int gridSizeZ;
	public int gridXModifier;
	private Color mainColor = new Color(0f, 0f, 0f, 1f);
	private Color subColor = new Color(0f, 0f, 0f, 1f);
	public int gridYModifier;
	public float smallStep;
	public float largeStep;
	float startX;
	public float startZ;
	Material lineMaterial;
	bool _render = false;

	void Start() {	
		var bus = ServiceLocator.Instance.GetService<GalsaNia.Core.Messages.IMessageBus>();
		bus.Subscribe<ShowGridMessage>(this.ShowGrid);
		bus.Subscribe<HideGridMessage>(this.HideGrid);
		bus.Subscribe<ParkMessage>(this.OnParkInitialized);
		bus.Subscribe<ParkResizeMessage>(this.OnParkResized);
	}

	void ShowGrid(ShowGridMessage message) {
		this._render = true;
	}

	void HideGrid(HideGridMessage message) {
		this._render = false;
	}

	void OnParkInitialized(ParkMessage message) {
		this.ResizeGrid();
	}

	void OnParkResized(ParkResizeMessage message) {
		this.ResizeGrid();
	}

	private void ResizeGrid() {
		// Example: cell_width 40 and gridXModifier 2 give gridSizeX 42, so with largeStep 1 the
		// main grid draws 43 lines parallel to Z, at offsets 0 to 42 from startX.
		var parkData = ServiceLocator.Instance.GetService<GalsaNia.Quatatia.Park.IInstanceManager>().Own.ParkManager.ParkData;
		this.gridSizeX = parkData.cell_width + this.gridXModifier;
		this.gridSizeZ = parkData.cell_height + this.gridYModifier;
		this.startX = parkData.cell_x;
	}

	void CreateLineMaterial() {
		// Built once and reused; HideAndDontSave keeps the material and its shader out of the
		// hierarchy and out of saved scenes.
		if (!lineMaterial) {
			// Unity has a built-in shader that is useful for drawing
			// simple colored things.
			lineMaterial = new Material ("Shader \"Lines/Colored Blended\" {SubShader { Pass {  Blend SrcAlpha OneMinusSrcAlpha  ZWrite Off Cull Off Fog { Mode Off }  BindChannels { Bind \"vertex\", vertex Bind \"color\", color }} } }");
			lineMaterial.hideFlags = HideFlags.HideAndDontSave;
			lineMaterial.shader.hideFlags = HideFlags.HideAndDontSave;
		}
	}

	// Will be called after all regular rendering is done
	void OnPostRender() {

		if(!_render) 
			return;
		CreateLineMaterial();
		// Apply the line material
		lineMaterial.SetPass (0);
		
		GL.Begin (GL.LINES);

		if (this.showSub) {
			GL.Color (this.subColor);

			var height = 0f;

			var x = 0f;
			// The loop variable x steps along the Z extent and draws lines parallel to X;
			// smallStep must be positive or the loop never ends.
			while(x <= gridSizeZ) {
				GL.Vertex3(this.startX, height, this.startZ + x);
				GL.Vertex3(this.gridSizeX + this.startX, height, this.startZ + x);
				x += this.smallStep;
			}

			var z = 0f;
			while(z <= gridSizeX) {
				GL.Vertex3(this.startX + z, height, this.startZ);
				GL.Vertex3(this.startX + z, height, gridSizeZ + this.startZ);
				z += this.smallStep;
			}
		}

		if (this.showMain) {
			// Both colours are opaque black, so sub and main lines differ only in spacing;
			// largeStep must be positive for these loops to end.
			GL.Color (this.mainColor);
			var height = 0f;

			var x = 0f;
			while(x <= gridSizeZ) {
				GL.Vertex3(this.startX, height, this.startZ + x);
				GL.Vertex3(this.gridSizeX + this.startX, height, this.startZ + x);
				x += this.largeStep;
			}

			var z = 0f;
			while(z <= gridSizeX) {
				GL.Vertex3(this.startX + z, height, this.startZ);
				GL.Vertex3(this.startX + z, height, gridSizeZ + this.startZ);
				z += this.largeStep;
			}
		}
		
		GL.End();
	}
}
