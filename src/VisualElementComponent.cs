/*
 * Places a sprite element inside its parent using the element's cell, scale and pixel offsets,
 * mirrored when flipped, and tests its sprite against a pick ray.
 */
using UnityEngine;
using GalsaNia.Quatatia.Park;

  public class VisualElementComponent 
  : MonoBehaviour
  {
 
    public VisualElementDefinition VisualElement { get; set; }

    public bool Flipped { get; set; }
    private SpriteRenderer _spriteRenderer;

    public void Refresh()
    {

      
      if(VisualElement.type == "movieclip"
        || VisualElement.type == "image"
        || VisualElement.type == "colored")
      {

      
        // Flipping swaps the cell axes: cell (2, 5) sits at (2, 0, -5), or at (5, 0, -2) when
        // flipped.
        this.transform.localPosition = Flipped ?  
          new Vector3((float)VisualElement.cell.Y, 0, - VisualElement.cell.X)
          : new Vector3((float)VisualElement.cell.X, 0, - VisualElement.cell.Y);

      this.transform.localRotation = Camera.main.transform.rotation;
      this.transform.localScale = new Vector3( Flipped ? -1 : 1, 1, 1) * VisualElement.scale * 1.02f;

      float tilesize = 45;

      // Offsets are in pixels at 45 per tile, so an offsetX of 90 moves 2 units. Translate in self
      // space applies the rotation but not the scale, so the mirror has to negate x here.
      var cellX = Flipped ? -VisualElement.offsetX : VisualElement.offsetX;
      float z = VisualElement.type == "mask" ? -1 : 0;
      this.transform.Translate(new Vector3(cellX / tilesize, (float)VisualElement.offsetY / (-tilesize), z), Space.Self); 

      }
    }
    public bool Intersects(Ray ray)
    {
 
      if(_spriteRenderer == null){_spriteRenderer = GetComponent<SpriteRenderer>();}
      if(_spriteRenderer == null || _spriteRenderer.sprite == null){return false;}


      // Sprite bounds are local: the centre is moved to world space, but the size is used as it
      // is.
      var bounds = new Bounds(transform.TransformPoint(_spriteRenderer.sprite.bounds.center), _spriteRenderer.sprite.bounds.size);
      return bounds.IntersectRay(ray);
    }
  }
