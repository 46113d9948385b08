/*
 * Lets the user pan a photo inside a frame, pinch-zoom it and turn it in quarter turns, then bakes
 * the framed area into a smaller texture. The drag handlers move the image in its parent's local
 * space. Update scales it with a two-finger pinch between scaleMin and scaleMax, and Rotate steps
 * _direction. After a drag, a Rotate or a Reset with a scale, the image's world corners are
 * compared with the frame corners taken from targetImage in Init, and the image is shifted to
 * close any gap. GetResult turns the sprite's pixels to match the rotation, and GetResultTexture
 * resamples the area under _bound and shrinks it ninefold.
 */
using Script.Config.ConfigData;
using Script.Manager.Game;
using Script.Manager.GameAudio;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Script.UI.Photograph
{
    public class PhotoDragController : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        private Image _image;
        private RectTransform _transform;
        /// <summary>
        /// Crop rectangle, in the same space as anchoredPosition. It stays zero until SetBound is
        /// called, and Resize, GetResultTexture and the vector CheckPosition all read it.
        /// </summary>
        private Rect _bound;
        /// <summary>
        /// Canvas UI scale ratio read in Init; screen points are divided by it before conversion in
        /// OnBeginDrag and LocateImage.
        /// </summary>
        private float _uiScaleRatio;
        /// <summary>
        /// Half of the scaled, rotation-aware size from GetFullSize, refreshed by Init, Rotate and
        /// Resize.
        /// </summary>
        private Vector2 _halfSize;
        /// <summary>
        /// World point of the pointer minus anchoredPosition at the start of a drag; only
        /// LocateImage reads it.
        /// </summary>
        private Vector2 _offset;
        /// <summary>
        /// Count of 90-degree z-rotation steps, from 0 to 3. Odd values swap width and height in
        /// GetFullSize and Resize.
        /// </summary>
        private int _direction;
        /// <summary>
        /// Image corners in the order GetWorldCorners returns them for the unrotated rect:
        /// bottom-left, top-left, top-right, bottom-right. The array is reused on every call.
        /// </summary>
        private Vector3[] corners = new Vector3[4];
        /// <summary>
        /// corners reordered by GetResetCorners so that index 0 is the lower-left corner on screen
        /// and index 2 the upper-right, whatever the rotation.
        /// </summary>
        private Vector3[] resetCorners = new Vector3[4];
        /// <summary>
        /// World corners of the frame, targetImage, taken once in Init.
        /// </summary>
        private Vector3[] checkCorners = new Vector3[4];
        /// <summary>
        /// World-space shift found by CheckCorners; the CheckPosition overloads move the image by
        /// its negative.
        /// </summary>
        private Vector2 movePos = Vector2.zero;
        /// <summary>
        /// Pinch limits and gain. Init replaces scaleMin with the ratio of frame height to image
        /// height.
        /// </summary>
        private float scaleMin = 1;
        private float scaleMax =2;
        private float scaleRate = 10;
        public Image targetImage;

        private Vector2 currentPos;
        private Vector2 lastPos;
        /// <summary>
        /// True once a pinch baseline distance has been recorded. It is cleared when the touch
        /// count is not two, or when neither finger moved.
        /// </summary>
        private bool iSScaleStart;
        private float lastDistance;
        private float currentDistance;
        private EventSystem eventSystem;

        /// <summary>
        /// Integer cosine and sine of the current rotation, set to -1, 0 or 1 by GetResetCorners
        /// and GetSinCos for the four right angles.
        /// </summary>
        private int cos;
        private int sin;
        private bool isVertical;

        /// <summary>
        /// Fills the cached components, so it must run before Update, dragging or any other call,
        /// and targetImage must already be assigned.
        /// </summary>
        public void Init()
        {
            _image = GetComponent<Image>();
            _transform = GetComponent<RectTransform>();
            _uiScaleRatio = GameManager.GetInstance().GetApplication().AppUiCanvas.GetUiScaleRatio();
            CaculateHalfSize(_transform.localScale.x);
            targetImage.rectTransform.GetWorldCorners(checkCorners);
            _image.rectTransform.GetWorldCorners(corners);
            // Corners 0 and 1 form the left edge, so scaleMin is the frame height divided by the
            // image's current height: a 600-unit frame over a 400-unit image gives 1.5.
            scaleMin = Vector3.Distance(checkCorners[0], checkCorners[1]) / Vector3.Distance(corners[0], corners[1]);
            eventSystem = GameObject.FindObjectOfType<EventSystem>();
        }

        private void Update()
        {
            // Pinch zoom runs only while exactly two touches are down. Any other count clears the
            // baseline, so the next pinch starts fresh.
            if (Input.touchCount == 2)
            {
                if (!iSScaleStart)
                {
                    // The first two-touch frame only records the finger distance, which keeps the
                    // scale from jumping at touch-down.
                    iSScaleStart = true;
                    lastDistance = Vector2.Distance(Input.touches[0].position, Input.touches[1].position);
                }
                else
                {
                    currentDistance = Vector2.Distance(Input.touches[0].position, Input.touches[1].position);
                    if (Input.touches[0].phase == TouchPhase.Moved || Input.touches[1].phase == TouchPhase.Moved)
                    {
                        if (currentDistance > lastDistance)
                        {
                            if (_image.rectTransform.localScale.x < scaleMax)
                            {
                                // The scale changes by the distance change as a share of screen
                                // width, times scaleRate. Fingers moving 108 pixels apart on a
                                // 1080-pixel-wide screen add 1.0 to every axis.
                                _image.rectTransform.localScale = _image.rectTransform.localScale + Vector3.one * (currentDistance - lastDistance) / Screen.width * scaleRate;
                            } 
                        }
                        else
                        {
                            // Shrinking applies only while the scale is above scaleMin, and
                            // growing only while it is below scaleMax. The result is then clamped
                            // to that range.
                            if (_image.rectTransform.localScale.x > scaleMin)
                            {
                                _image.rectTransform.localScale = _image.rectTransform.localScale + Vector3.one * (currentDistance - lastDistance) / Screen.width * scaleRate;
                            } 
                        }
                        if (_image.rectTransform.localScale.x < scaleMin)
                        {
                            _image.rectTransform.localScale = Vector3.one * scaleMin;
                        }
                        else if(_image.rectTransform.localScale.x > scaleMax)
                        {
                            _image.rectTransform.localScale = Vector3.one * scaleMax;
                        }
                    }
                    else
                    {
                        // A two-touch frame with no movement drops the baseline, so the next
                        // moving frame records a new one instead of scaling.
                        iSScaleStart = false;
                    }
                    lastDistance = currentDistance;
                    
                }
            }
            else
            {
                iSScaleStart = false;
            }
        }
        
        /// <summary>
        /// Returns the image to no rotation, scale 1 and a centred position, without clamping it to
        /// the frame.
        /// </summary>
        public void Reset()
        {
            _direction = 0;
            _image.rectTransform.localScale = Vector3.one;
            _image.rectTransform.localRotation = Quaternion.identity;
            _image.rectTransform.localPosition = Vector3.zero;
        }
        
        /// <summary>
        /// Keeps the current position, applies the given scale with no rotation, then pulls the
        /// image back against the frame edges.
        /// </summary>
        public void Reset(Vector3 localScale)
        {
            _direction = 0;
            _image.rectTransform.localScale = localScale;
            _image.rectTransform.localRotation = Quaternion.identity;
            CheckImagePosition();
        }

        public void CheckImagePosition()
        {
            // Builds an empty pointer event only so the private CheckPosition can be reused. The
            // camera it converts with comes from this empty event, not from a real press.
            PointerEventData eventData = new PointerEventData(eventSystem);
            CheckPosition(eventData);
        }

        public void Rotate()
        {
            // Cycles 0→1→2→3→0 and sets an absolute z angle of 0, 90, 180 or 270 degrees, rather
            // than adding to the current angle.
            _direction = (_direction + 1) % 4;
            _transform.localEulerAngles = new Vector3(0, 0, 90 * _direction);
            CaculateHalfSize(_transform.localScale.x);
            // Looked up again here in case Init did not find an EventSystem.
            if (eventSystem == null)
            {
                eventSystem = GameObject.FindObjectOfType<EventSystem>();
            }
            // Clamping after the turn matters because a non-square image covers a different area
            // once rotated.
            PointerEventData eventData = new PointerEventData(eventSystem);
            CheckPosition(eventData);
        }
        
        private Vector3[] GetResetCorners()
        {
            // Brings the z angle into the range 0–360 and matches it to a right angle within one
            // degree. Any other angle leaves resetCorners, sin, cos and isVertical as they were.
            var orientation = _image.rectTransform.localEulerAngles.z;
            for (; orientation < 0; orientation += 360) { }
            orientation = orientation % 360;
            if (System.Math.Abs(orientation) < 1) //0度
            {
                resetCorners[0] = corners[0];
                resetCorners[1] = corners[1];
                resetCorners[2] = corners[2];
                resetCorners[3] = corners[3];
                isVertical = false;
                sin = 0;
                cos = 1;
            }
            else if (Mathf.Abs(orientation - 90) < 1) //90度
            {
                // At 90 degrees the rect's top-left corner (index 1) ends up at the lower left on
                // screen, so the list shifts by one. At 180 and 270 degrees it shifts by two and
                // three.
                resetCorners[0] = corners[1];
                resetCorners[1] = corners[2];
                resetCorners[2] = corners[3];
                resetCorners[3] = corners[0];
                sin = 1;
                cos = 0;
                isVertical = true;
            }
            else if (System.Math.Abs(orientation - 180) < 1) //180度
            {
                resetCorners[0] = corners[2];
                resetCorners[1] = corners[3];
                resetCorners[2] = corners[0];
                resetCorners[3] = corners[1];
                isVertical = false;
                sin = 0;
                cos = -1;
            }
            else if (System.Math.Abs(orientation - 270) < 1) //270度
            {
                resetCorners[0] = corners[3];
                resetCorners[1] = corners[0];
                resetCorners[2] = corners[1];
                resetCorners[3] = corners[2];
                isVertical = true;
                sin = -1;
                cos = 0;
            }
            return resetCorners;
        }

        private void GetSinCos()
        {
            // Uses the same angle matching as GetResetCorners but sets only sin, cos and
            // isVertical, for GetResult, which needs no corners.
            var orientation = _image.rectTransform.localEulerAngles.z;
            for (; orientation < 0; orientation += 360) { }
            orientation = orientation % 360;
            if (System.Math.Abs(orientation) < 1) //0度
            {
                isVertical = false;
                sin = 0;
                cos = 1;
            }
            else if (Mathf.Abs(orientation - 90) < 1) //90度
            {
                sin = 1;
                cos = 0;
                isVertical = true;
            }
            else if (System.Math.Abs(orientation - 180) < 1) //180度
            {
                isVertical = false;
                sin = 0;
                cos = -1;
            }
            else if (System.Math.Abs(orientation - 270) < 1) //270度
            {
                isVertical = true;
                sin = -1;
                cos = 0;
            }
        }

        private void CheckCorners()
        {

            GetResetCorners();
            // x1 is the gap on the left when the image's left edge sits inside the frame, and 0
            // otherwise. x2 is the negative gap on the right when the right edge sits inside, and
            // 0 otherwise. y1 and y2 do the same vertically.
            var x1 = resetCorners[0].x - checkCorners[0].x;
            x1 = x1 < 0 ? 0 : x1;
            var x2 = resetCorners[2].x - checkCorners[2].x;
            x2 = x2 > 0 ? 0 : x2;
            var y1 = resetCorners[0].y - checkCorners[0].y;
            y1 = y1 < 0 ? 0 : y1;
            var y2 = resetCorners[2].y - checkCorners[2].y;
            y2 = y2 > 0 ? 0 : y2;
            
            // Keeps whichever correction has the larger magnitude, or 0 when the image overhangs
            // on both sides. With the image's left edge at 120, the frame's at 100 and the right
            // side overhanging, x1 = 20 and x2 = 0, so the image moves 20 units left.
            var _x = -x1 < x2 ? x1 : x2;
            var _y = -y1 < y2 ? y1 : y2;
            movePos.x = _x;
            movePos.y = _y;
            
        }
        
        public void Resize(float ratio)
        {
            Vector2 fullSize = GetFullSize(ratio);
            // Leaves the scale alone when the scaled width or height already equals the bound
            // exactly.
            if (System.Math.Abs(fullSize.x - _bound.width) < float.Epsilon || System.Math.Abs(fullSize.y - _bound.height) < float.Epsilon)
            {
                return;
            }
            // Unscaled rect size, with its axes swapped for 90 and 270 degrees so they line up
            // with the bound.
            Vector2 sizeDelta = _transform.rect.size;
            if (_direction % 2 == 1)
            {
                sizeDelta.x = _transform.rect.size.y;
                sizeDelta.y = _transform.rect.size.x;
            }

            if (fullSize.x < _bound.width)
            {
                // Raises the scale until the short side covers the bound; when both are short,
                // the larger of the two factors is kept.
                ratio = _bound.width / sizeDelta.x;
            }
            if (fullSize.y < _bound.height)
            {
                ratio = Mathf.Max(ratio, _bound.height / sizeDelta.y);
            }

            // Example: a 400×300 rect at direction 0 with an 800×800 bound and ratio 1 is short on
            // both sides. Width gives 2 and height gives 800/300 ≈ 2.67, so the scale becomes
            // 2.67, about 1067×800. When neither side is short, the passed ratio is used
            // unchanged.
            _transform.localScale = ratio * Vector3.one;
            CaculateHalfSize(ratio);

        }

      
        public Texture2D GetPreview()
        {
            Texture2D previewTexture = new Texture2D((int)_bound.width, (int)_bound.height, TextureFormat.RGB24, true);
            Texture2D texture = _image.sprite.texture;
            return previewTexture;
		}

        public Matrix4x4 GetZRotationMatirix4x4(float _angle)
        { Matrix4x4 qup = default(Matrix4x4); //单位矩阵
            // Builds a rotation about z from an angle in degrees. An angle of 90 gives m00 ≈ 0,
            // m01 = -1, m10 = 1 and m11 ≈ 0, which maps (1, 0) to (0, 1).
            qup = Matrix4x4.identity;
            //构建z轴上的旋转矩阵,记得里面要乘以π/180,因为Math.cos()参数是弧度而不是度
            qup.m00 = Mathf.Cos(_angle * Mathf.PI / 180);
            qup.m01 = -Mathf.Sin(_angle * Mathf.PI / 180);
            qup.m10 = Mathf.Sin(_angle * Mathf.PI / 180);
            qup.m11 = Mathf.Cos(_angle * Mathf.PI / 180);
            return qup;
        }
        
		public Texture2D GetResult()
		{
            Texture2D texture = _image.sprite.texture;
            GetSinCos();
            // With no rotation the sprite's own texture is returned, not a copy, so writing to the
            // result changes the sprite.
            if (sin == 0 && cos == 1)
            {
                return texture;
            }

            Texture2D newT;
            // At 90 and 270 degrees the output swaps width and height.
            if (isVertical)
            {
                newT = new Texture2D(texture.height, texture.width, TextureFormat.RGB24, true);
            } 
            else
            {
                newT = new Texture2D(texture.width, texture.height, TextureFormat.RGB24, true);
            }

            int newX = 0;
            int newY = 0;
            for (int j = 0; j < texture.width; j++)
            {
                for (int i = 0; i < texture.height; i++)
                {
                    // Each source pixel (j, i) is rotated by the integer sine and cosine, and
                    // negative coordinates wrap by adding a dimension. At 90 degrees newX = -i and
                    // newY = j, so a pixel with i > 0 lands at (height - i, j) and one with i = 0
                    // at (0, j).
                    newX = j * cos - i * sin;
                    newY = i * cos + j * sin;
                    if (newX < 0 && newY < 0)
                    {
                        newT.SetPixel(newX + texture.width, newY + texture.height, texture.GetPixel(j, i));
                    }
                    else
                    {
                        if (newX < 0)
                        {
                            newT.SetPixel(newX + texture.height, newY, texture.GetPixel(j, i));
                        }
                        else if (newY < 0)
                        {
                            newT.SetPixel(newX, newY + texture.width, texture.GetPixel(j, i));
                        }
                        else
                        {
                            newT.SetPixel(newX, newY, texture.GetPixel(j, i));
                        }
                    }
                }
            }

            return newT;
		}

		public Texture2D GetResultTexture()
		{
            // Final divisor for the downscale: each axis of the sampled bound is cut to one ninth
            // with integer division, so a 900×1350 bound yields 100×150.
            int k = 9;
            Texture2D goal = new Texture2D((int)_bound.width, (int)_bound.height, TextureFormat.RGB24, true);
			Texture2D origin = GetResult();
			int maxX = origin.width - 1;
			int maxY = origin.height - 1;
			Vector3 scale = _transform.localScale;
			// scale becomes local units per texture pixel: localScale times rect size over texture
			// size on each axis.
			scale.Scale(new Vector2(_transform.rect.width / _image.sprite.texture.width, _transform.rect.height / _image.sprite.texture.height));
			// Offset of the image's lower-left corner (anchoredPosition less half its full size)
			// from the bound's origin, turned into texture pixels on the next two lines.
			Vector2 position = _transform.anchoredPosition - GetFullSize(_transform.localScale.x) * 0.5f - _bound.position;
			position.x /= scale.x;
			position.y /= scale.y;
			for (int i = 0; i < goal.height; i++)
			{
				for (int j = 0; j < goal.width; j++)
				{
					// Maps each output pixel back to a fractional source coordinate. Mathf.Min
					// keeps the sample and its right and upper neighbours within the last column
					// and row.
					Vector2 uv = new Vector2(j / scale.x - position.x, i / scale.y - position.y);
					int u = Mathf.Min(maxX, Mathf.FloorToInt(uv.x));
					int v = Mathf.Min(maxY, Mathf.FloorToInt(uv.y));
					int u1 = Mathf.Min(maxX, u + 1);
					int v1 = Mathf.Min(maxY, v + 1);
					float u_ratio = uv.x - u;
					float v_ratio = uv.y - v;
					float u_opposite = 1 - u_ratio;
					float v_opposite = 1 - v_ratio;
					// Bilinear weights that sum to 1. For uv = (10.25, 4.5) the sample is u = 10,
					// v = 4, and the four weights are 0.375, 0.125, 0.375 and 0.125.
					float topLeft = u_opposite * v_opposite;
					float topRight = u_ratio * v_opposite;
					float bottomLeft = u_opposite * v_ratio;
					float bottomRight = u_ratio * v_ratio;
					Color p00 = origin.GetPixel(u, v);
					Color p10 = origin.GetPixel(u1, v);
					Color p01 = origin.GetPixel(u, v1);
					Color p11 = origin.GetPixel(u1, v1);
					Color p = new Color(
						p00.r * topLeft + p10.r * topRight + p01.r * bottomLeft + p11.r * bottomRight,
						p00.g * topLeft + p10.g * topRight + p01.g * bottomLeft + p11.g * bottomRight,
						p00.b * topLeft + p10.b * topRight + p01.b * bottomLeft + p11.b * bottomRight,
						p00.a * topLeft + p10.a * topRight + p01.a * bottomLeft + p11.a * bottomRight
					);
					// Every channel is clamped to 0–1 before the pixel is written.
					p.r = Mathf.Clamp01(p.r);
					p.g = Mathf.Clamp01(p.g);
					p.b = Mathf.Clamp01(p.b);
					p.a = Mathf.Clamp01(p.a);
					goal.SetPixel(j, i, p);
				}
			}
			goal.anisoLevel = 1;
            // The full-size goal texture is only an intermediate step; the caller receives the
            // downscaled copy from ScaleTexture.
            return ScaleTexture(goal, goal.width/k, goal.height/k);
		}
        private Texture2D ScaleTexture(Texture2D source, int targetWidth, int targetHeight)
        {
            // Same format as the source and no mipmaps. Each target pixel samples the source with
            // GetPixelBilinear at j/width and i/height, so a target 100 pixels wide samples at 0,
            // 0.01 and so on up to 0.99.
            Texture2D result = new Texture2D(targetWidth, targetHeight, source.format, false);

            float increX = 1.0f / (float)targetWidth;
            float incrY = 1.0f / (float)targetHeight;

            for (int i = 0; i < result.height; ++i)
            {
                for (int j = 0; j < result.width; ++j)
                {
                    Color newColor = source.GetPixelBilinear((float)j / (float)result.width, (float)i / (float)result.height);
                    result.SetPixel(j, i, newColor);
                }
            }

            // Apply uploads the written pixels before the texture is returned.
            result.Apply();
            return result;
        }

        private void CaculateHalfSize(float scale) 
        {
            _halfSize = GetFullSize(scale) * 0.5f;
        }

        private Vector2 GetFullSize(float scale)
        {
            //支持旋转270°,则裁切的宽高
            Vector2 fullSize = new Vector2();
            // Rect size times a uniform scale, with width and height swapped for directions 1 and
            // 3. A 400×300 rect at scale 2 and direction 1 gives 600×800.
            Vector2 scale_size = _transform.rect.size * scale;

            if (_direction % 2 == 1)
            {
                fullSize.x = scale_size.y;
                fullSize.y = scale_size.x;
            }
            else
            {
                fullSize = scale_size;
            }
			return fullSize;
		}
        /// <summary>
        /// Must be called before Resize or GetResultTexture, because both measure sizes and offsets
        /// against this rectangle.
        /// </summary>
        public void SetBound(Rect bound)
        {
            _bound = bound;
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            // Refreshes corners when the drag starts.
            _image.rectTransform.GetWorldCorners(corners);
            RectTransformUtility.ScreenPointToWorldPointInRectangle(_transform, eventData.position / _uiScaleRatio, eventData.pressEventCamera, out Vector3 startValue);
            _offset = (Vector2)startValue - _transform.anchoredPosition;
            // The pointer's point in the parent's local space seeds lastPos, so the first OnDrag
            // moves the image only by the real pointer delta.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(_image.transform.parent as RectTransform, eventData.position, eventData.pressEventCamera, out currentPos);
            lastPos = currentPos;
        }

        public void OnDrag(PointerEventData eventData)
        {
            RectTransformUtility.ScreenPointToLocalPointInRectangle(_image.transform.parent as RectTransform, eventData.position, eventData.pressEventCamera, out currentPos);
            // Panning is skipped while two or more fingers are down, so a pinch in Update does not
            // also move the image. lastPos still updates, so the next single-finger frame does not
            // jump.
            if (Input.touchCount <= 1)
            {
                _image.rectTransform.anchoredPosition += currentPos - lastPos;
            }
            lastPos = currentPos;
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            // On release the image is shifted back so that no frame edge shows a gap.
            CheckPosition(eventData);
        }

        public void CheckPosition()
        {
            _image.rectTransform.GetWorldCorners(corners);
            CheckCorners();
            // The midpoint of the lower-left and upper-right corners is the image centre in world
            // space.
            var _corner = (resetCorners[2]+resetCorners[0])/2;
            Vector2 centerPos = new Vector2(_corner.x, _corner.y);
            // Both points go through the same conversion, so only their difference matters: it is
            // -movePos in the parent's local space, added to anchoredPosition. This overload
            // converts with Camera.main, and the private one with the event's press camera.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(_image.transform.parent as RectTransform, centerPos, Camera.main, out lastPos);
            RectTransformUtility.ScreenPointToLocalPointInRectangle(_image.transform.parent as RectTransform, centerPos - movePos, Camera.main, out currentPos);
            _image.rectTransform.anchoredPosition += currentPos - lastPos;
        }

        private void CheckPosition(PointerEventData eventData)
        {
            _image.rectTransform.GetWorldCorners(corners);
            CheckCorners();
            var _corner = (resetCorners[2]+resetCorners[0])/2;
            Vector2 centerPos = new Vector2(_corner.x, _corner.y);
            RectTransformUtility.ScreenPointToLocalPointInRectangle(_image.transform.parent as RectTransform, centerPos, eventData.pressEventCamera, out lastPos);
            RectTransformUtility.ScreenPointToLocalPointInRectangle(_image.transform.parent as RectTransform, centerPos - movePos, eventData.pressEventCamera, out currentPos);
            _image.rectTransform.anchoredPosition += currentPos - lastPos;
        }

        private void LocateImage(Vector2 delta, Vector2 screenPoint, Camera camera)
        {
            RectTransformUtility.ScreenPointToWorldPointInRectangle(_transform, screenPoint / _uiScaleRatio, camera, out Vector3 worldPoint);
            Vector2 newPosition = (Vector2)worldPoint - _offset;
        }

        private void CheckPosition(Vector2 delta, Vector2 newPosition)
        {
            // Clamps a candidate anchored position against _bound using _halfSize. Moving right
            // with the left edge past bound.x snaps that edge to bound.x, and moving left with the
            // right edge short of xMax snaps it to xMax; y works the same way. With half width
            // 500, bound x from 0 to 800, newPosition.x 520 and delta.x 5, the result is 500.
            if (delta.x >= 0 && newPosition.x - _halfSize.x > _bound.x)
            {
                newPosition.x = _halfSize.x + _bound.x;
            }
            else if (delta.x <= 0 && _halfSize.x + newPosition.x < _bound.xMax)
            {
                newPosition.x = _bound.xMax - _halfSize.x;
            }
            if (delta.y >= 0 && newPosition.y - _halfSize.y > _bound.y)
            {
                newPosition.y = _bound.y + _halfSize.y;
            }
            else if (delta.y <= 0 && _halfSize.y + newPosition.y < _bound.yMax)
            {
                newPosition.y = _bound.yMax - _halfSize.y;
            }

            _transform.anchoredPosition = newPosition;
        }

        public void SetTexture(WebCamTexture webCamera)
        {
            // Writes a camera frame into the current sprite's texture in place, so the frame's
            // pixel count has to match that texture.
            _image.sprite.texture.SetPixels(webCamera.GetPixels());
        }

        public void SetTexture2D(Texture2D texture2D)
        {
            if (texture2D == null)
            {
                return;
            }

            // Null input is ignored. The new sprite covers the whole texture with a centred pivot,
            // and the rect's size and scale stay as they were.
            _image.sprite = Sprite.Create(texture2D, new Rect(0, 0, texture2D.width, texture2D.height), new Vector2(0.5f, 0.5f));
        }
        
        public void SetImage(Texture2D texture2D, Vector3 scall)
        {
            if (texture2D == null)
            {
                return;
            }

            _image.rectTransform.localScale = scall;
            // Sizing the rect to the texture's pixel size means one pixel is one local unit at
            // scale 1, which is the ratio GetResultTexture relies on.
            _image.rectTransform.sizeDelta = new Vector2(texture2D.width, texture2D.height);
            _image.sprite = Sprite.Create(texture2D, new Rect(0, 0, texture2D.width, texture2D.height), new Vector2(0.5f, 0.5f));
        }

        public void SetSprite(Sprite sprite)
        {
            _image.sprite = sprite;
        }
    }

}
