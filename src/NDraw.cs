/*
 * A touch-driven pixel editor for a square grid of kPixelsPerSide cells. Each cell holds an index
 * into the shared palette kColors, with -1 meaning transparent; the grid lives in curDraw and is
 * mirrored into curTex, which DrawSpace shows. Initialize builds the color-picker grid, the grid
 * lines and the palette, so it must run before LoadDraw or ShowDraw. ShowDraw then resets the undo
 * stacks and opens the menu. TakeTouches turns each stroke into cells through DrawAt and stores it
 * as one DrawAction for Undo and Redo. Static helpers turn a comma-separated drawing string into a
 * sprite or a colored cube mesh.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class NDraw : MonoBehaviour
{
	/// <summary>
	/// Shared by every instance: index i is the color of the i-th child under ColorHolder, filled
	/// once by ColorLoad.
	/// </summary>
	[NonSerialized]
	public static Color[] kColors;
	/// <summary>
	/// Static, so each Initialize call overwrites it for all instances and all static helpers.
	/// </summary>
	[NonSerialized]
	public static int kPixelsPerSide = 16;

	public virtual void TakeTouches ( CustomTouch[] touches  )
	{
		// Touches are ignored unless the draw menu is open and the color menu is closed.
		if (!DrawMenu.activeSelf || ColorMenu.activeSelf)
		{
			return;
		}
		
		for (int index = 0; index < touches.Length; index++)
		{
			Vector2 touchPos = touches[index].position;
			Vector2 localPos = default(Vector2);
			if (touches[index].phase == TouchPhase.Began)
			{
				// allDrawColors holds the stroke color first and then, per recorded spot, the
				// color that spot had before. So DrawAction.cols is one longer than spots.
				allDrawSpots.Clear();
				allDrawColors.Clear();
				Color color = DrawColors[0].color;
				// Maps the front swatch's color back to a palette index; a color not in the
				// palette becomes index 0.
				curActionColor = kColorToInt(color);
				if (DrawEraserHighlight.activeSelf)
				{
					curActionColor = (-1);
				}
				allDrawColors.Add(curActionColor);
				RectTransformUtility.ScreenPointToLocalPointInRectangle(DrawSpace.rectTransform, touchPos, UICanvas.worldCamera, out localPos);
				DrawAt(localPos, curActionColor, allDrawSpots, allDrawColors);
			}
			else if (touches[index].phase == TouchPhase.Moved)
			{
				RectTransformUtility.ScreenPointToLocalPointInRectangle(DrawSpace.rectTransform, touchPos, UICanvas.worldCamera, out localPos);
				DrawAt(localPos, curActionColor, allDrawSpots, allDrawColors);
			}
			else if (touches[index].phase == TouchPhase.Ended || touches[index].phase == TouchPhase.Canceled)
			{
				// A stroke that never touched the canvas records nothing. Returning also skips the
				// remaining touches and the preview wobble for this frame.
				if (allDrawSpots.Count <= 0)
				{
					return;
				}
				undoStack.Push(new DrawAction(allDrawSpots.ToArray(), allDrawColors.ToArray()));
				redoStack.Clear();
				DrawUndo.interactable = true;
				DrawRedo.interactable = false;
				// Resets the no-previous-cell marker that DrawAt checks, so the next stroke does
				// not join onto this one.
				lastTouchPos.x = (-11339911);
			}
		}
		
		if (DrawPreview3D == null)
		{
			return;
		}
		
		// Rocks the 3D preview ±30 degrees about its z axis, following a sine of time.
		DrawPreview3D.transform.localEulerAngles = new Vector3((-90), (0), Mathf.Sin((Time.time * 1.5f)) * 30);
	}

	public virtual string CurDrawString (  )
	{
		string str = DrawToStr(curDraw);
		return str;
	}

	public virtual int[] CurDraw (  )
	{
		return curDraw;
	}

	public virtual Sprite CurSprite (  )
	{
		return DrawSpace.sprite;
	}

	public virtual Texture2D CurTex (  )
	{
		return curTex;
	}

	public virtual void ColorPickerShow ( Action<int> callback  )
	{
		curColorChooser = (-1);
		curColorCallback = callback;
		ColorMenu.SetActive(true);
	}

	public static int[] ADrawLoad ( int[] pixels, string str  )
	{
		// Fills pixels in place and returns the same array. Missing or empty entries get a random
		// palette index. For 4 pixels, "3,,5" gives [3, random, 5, random]. Entries are not
		// range-checked, and a non-numeric entry makes int.Parse throw.
		string[] values = str.Split(new char[1] { ","[0] });
		for (int index = 0; index < pixels.Length; index++)
		{
			if (index >= values.Length || String.IsNullOrEmpty(values[index]) || values[index] == String.Empty)
			{
				pixels[index] = UnityEngine.Random.Range(0, kColors.Length);
			}
			else
			{
				pixels[index] = int.Parse(values[index]);
			}
		}
		return pixels;
	}

	/// <summary>
	/// Builds one cube per non-transparent pixel. Columns map to x and rows to z, and the grid is
	/// scaled to span one unit centered on the origin.
	/// </summary>
	public static Mesh DrawStrToMesh ( string drawStr  )
	{
		Mesh mesh = new Mesh();
		float cubeWidth = 1;
		float cubeHeight = 1;
		float cubeDepth = 1;
		List<Vector3> vertices = new List<Vector3>();
		List<Vector3> normals = new List<Vector3>();
		List<int> triangles = new List<int>();
		List<Color> colors = new List<Color>();
		// kColors must already be loaded: missing entries and colors are both read from it.
		int[] pixels = new int[kPixelsPerSide * kPixelsPerSide];
		ADrawLoad(pixels, drawStr);
		Color[] pixelColors = new Color[pixels.Length];
		for (int index = 0; index < pixels.Length; index++)
		{
			if (pixels[index] == (-1))
			{
				pixelColors[index] = new Color(0, 0, 0, 0);
			}
			else
			{
				pixelColors[index] = kColors[pixels[index]];
			}
		}
		float scale = 1f / kPixelsPerSide;
		int cubeCount = 0;
		int row = 0;
		while (row < kPixelsPerSide)
		{
			int column = 0;
			while (column < kPixelsPerSide)
			{
				// A palette entry equal to fully transparent black would also be skipped here.
				if (pixelColors[column + row * kPixelsPerSide] != new Color(0, 0, 0, 0))
				{
					// kPixelsPerSide / 2 is integer division. With 16, column 0 spans x from
					// (-0.5-8+0.5)/16 = -0.5 to (0.5-8+0.5)/16 = -0.4375.
					Vector3 corner0 = new Vector3(((-cubeWidth) * 0.5f) + column - kPixelsPerSide / 2 + 0.5f, ((-cubeHeight) * 0.5f), (cubeDepth * 0.5f) + row - kPixelsPerSide / 2 + 0.5f) * scale;
					Vector3 corner1 = new Vector3((cubeWidth * 0.5f) + column - kPixelsPerSide / 2 + 0.5f, ((-cubeHeight) * 0.5f), (cubeDepth * 0.5f) + row - kPixelsPerSide / 2 + 0.5f) * scale;
					Vector3 corner2 = new Vector3((cubeWidth * 0.5f) + column - kPixelsPerSide / 2 + 0.5f, ((-cubeHeight) * 0.5f), ((-cubeDepth) * 0.5f) + row - kPixelsPerSide / 2 + 0.5f) * scale;
					Vector3 corner3 = new Vector3(((-cubeWidth) * 0.5f) + column - kPixelsPerSide / 2 + 0.5f, ((-cubeHeight) * 0.5f), ((-cubeDepth) * 0.5f) + row - kPixelsPerSide / 2 + 0.5f) * scale;
					Vector3 corner4 = new Vector3(((-cubeWidth) * 0.5f) + column - kPixelsPerSide / 2 + 0.5f, (cubeHeight * 0.5f), (cubeDepth * 0.5f) + row - kPixelsPerSide / 2 + 0.5f) * scale;
					Vector3 corner5 = new Vector3((cubeWidth * 0.5f) + column - kPixelsPerSide / 2 + 0.5f, (cubeHeight * 0.5f), (cubeDepth * 0.5f) + row - kPixelsPerSide / 2 + 0.5f) * scale;
					Vector3 corner6 = new Vector3((cubeWidth * 0.5f) + column - kPixelsPerSide / 2 + 0.5f, (cubeHeight * 0.5f), ((-cubeDepth) * 0.5f) + row - kPixelsPerSide / 2 + 0.5f) * scale;
					Vector3 corner7 = new Vector3(((-cubeWidth) * 0.5f) + column - kPixelsPerSide / 2 + 0.5f, (cubeHeight * 0.5f), ((-cubeDepth) * 0.5f) + row - kPixelsPerSide / 2 + 0.5f) * scale;
					// Each face gets its own 4 vertices so it can carry its own normal. The six
					// groups of four match the normal order down, left, forward, back, right, up.
					Vector3[] cubeVertices = new Vector3[24] { corner0, corner1, corner2, corner3, corner7, corner4, corner0, corner3, corner4, corner5, corner1, corner0, corner6, corner7, corner3, corner2, corner5, corner6, corner2, corner1, corner7, corner6, corner5, corner4 };
					for (int index = 0; index < cubeVertices.Length; index++)
					{
						vertices.Add(cubeVertices[index]);
					}
					for (int index = 0; index < cubeVertices.Length; index++)
					{
						colors.Add(pixelColors[column + row * kPixelsPerSide]);
					}
					Vector3 up = Vector3.up;
					Vector3 down = Vector3.down;
					Vector3 forward = Vector3.forward;
					Vector3 back = Vector3.back;
					Vector3 left = Vector3.left;
					Vector3 right = Vector3.right;
					Vector3[] cubeNormals = new Vector3[24] { down, down, down, down, left, left, left, left, forward, forward, forward, forward, back, back, back, back, right, right, right, right, up, up, up, up };
					for (int index = 0; index < cubeNormals.Length; index++)
					{
						normals.Add(cubeNormals[index]);
					}
					int[] cubeTriangles = new int[36] { 3, 1, 0, 3, 2, 1, 7, 5, 4, 7, 6, 5, 11, 9, 8, 11, 10, 9, 15, 13, 12, 15, 14, 13, 19, 17, 16, 19, 18, 17, 23, 21, 20, 23, 22, 21 };
					for (int index = 0; index < cubeTriangles.Length; index++)
					{
						// Indexes are shifted by 24 for each cube already emitted. cubeCount
						// counts only emitted cubes, not grid cells.
						triangles.Add(cubeTriangles[index] + 24 * cubeCount);
					}
					cubeCount++;
				}
				column++;
			}
			row++;
		}
		mesh.vertices = vertices.ToArray();
		mesh.normals = normals.ToArray();
		mesh.triangles = triangles.ToArray();
		mesh.colors = colors.ToArray();
		mesh.RecalculateBounds();
		mesh.Optimize();
		return mesh;
	}

	public static Sprite DrawStrToSprite ( string drawStr  )
	{
		int[] pixels = new int[kPixelsPerSide * kPixelsPerSide];
		ADrawLoad(pixels, drawStr);
		// Point filtering keeps each cell a hard-edged square when the sprite is scaled up.
		Texture2D texture = new Texture2D(kPixelsPerSide, kPixelsPerSide, TextureFormat.ARGB32, false);
		texture.filterMode = FilterMode.Point;
		Color[] colors = new Color[pixels.Length];
		for (int index = 0; index < pixels.Length; index++)
		{
			if (pixels[index] == (-1))
			{
				colors[index] = new Color(0, 0, 0, 0);
			}
			else
			{
				colors[index] = kColors[pixels[index]];
			}
		}
		// SetPixels reads the array row by row from the bottom-left, so index x + y *
		// kPixelsPerSide is the cell at column x, row y.
		texture.SetPixels(colors);
		texture.Apply();
		// Pixels-per-unit equals the side length, so the sprite is one world unit wide.
		Sprite sprite = Sprite.Create(texture, new Rect(0, 0, kPixelsPerSide, kPixelsPerSide), new Vector2(0.5f, 0.5f), (float)kPixelsPerSide);
		return sprite;
	}

	/// <summary>
	/// The inverse of ADrawLoad: [1, -1, 4] becomes "1,-1,4". The length test works because every
	/// append adds at least one character.
	/// </summary>
	public static string DrawToStr ( int[] pixels  )
	{
		string str = String.Empty;
		for (int index = 0; index < pixels.Length; index++)
		{
			if (str.Length > 0)
			{
				str = str + ",";
			}
			str = str + pixels[index];
		}
		return str;
	}

	/// <summary>
	/// An exact Color match is needed. With no match the result is 0, the first palette entry, not
	/// an error value.
	/// </summary>
	public static int kColorToInt ( Color compCol  )
	{
		int colorIndex = 0;
		Color[] colors = kColors;
		for (int position = 0; position < colors.Length; position++)
		{
			if (compCol == colors[position])
			{
				return colorIndex;
			}
			colorIndex++;
		}
		return 0;
	}

	public virtual void ButtonWasPressed ( string name  )
	{
		if (name == "DrawBack")
		{
			// The count is read once, so every action recorded since ShowDraw is undone. The
			// drawing returns to how it was when the menu opened.
			for (int i = undoStack.Count; i > 0; i--)
			{
				Undo();
			}
			gameObject.SendMessage("DrawClosedNoSave", SendMessageOptions.DontRequireReceiver);
			DrawMenu.SetActive(false);
		}
		else if (name == "DrawDone")
		{
			// The drawing is kept as is; the callback can read it through CurDraw or
			// CurDrawString.
			if (curDrawCallback != null)
			{
				curDrawCallback();
			}
			DrawMenu.SetActive(false);
		}
		else if (name == "DrawColorPicker")
		{
			curColorChooser = 0;
			ColorMenu.SetActive(true);
		}
		else if (Menu.Begins("DrawColor") && name != "DrawColorPicker")
		{
			HitDrawColor(Menu.Trim());
		}
		else if (name == "DrawSizerSmall")
		{
			SetSize(0);
		}
		else if (name == "DrawSizerLarge")
		{
			SetSize(1);
		}
		else if (name == "DrawUndo")
		{
			Undo();
		}
		else if (name == "DrawRedo")
		{
			Redo();
		}
		else if (name == "ColorPickerMenu")
		{
			ColorPickerHide();
		}
		else if (name == "DrawEraser")
		{
			// TakeTouches reads this highlight at the start of each stroke to choose -1, the
			// transparent color.
			DrawEraserHighlight.SetActive(true);
			DrawColor0Highlight.SetActive(false);
		}
	}

	public virtual void Initialize ( int PixelsPerSide  )
	{
		Menu = gameObject.GetComponent<Menus>();
		kPixelsPerSide = PixelsPerSide;
		// The first child of ColorHolder is the template; the other ColorGridSize² - 1 pickers are
		// clones of it.
		GameObject[] pickers = new GameObject[ColorGridSize * ColorGridSize];
		ColorHolder.GetComponent<GridLayoutGroup>().constraintCount = ColorGridSize;
		pickers[0] = ColorHolder.transform.GetChild(0).gameObject;
		for (int index = 0; index < pickers.Length; index++)
		{
			int column = index % ColorGridSize;
			int row = (int)Mathf.Floor(index * 1f / ColorGridSize);
			if (0 != index)
			{
				pickers[index] = Instantiate(pickers[0]);
				pickers[index].transform.SetParent(ColorHolder.transform);
				pickers[index].transform.localPosition = Vector3.zero;
				pickers[index].transform.localScale = Vector3.one;
			}
			pickers[index].name = "ColorPicker" + index;
			// Each picker reports its grid index, which is also its palette index once ColorLoad
			// reads the children in order.
			Menus.AddButtonListener(pickers[index].GetComponent<Button>(), ColorPickerPick, index);
			// With a grid of 12, rows 1 to 11 get hues 0 to 10/11. Columns 0 to 5 raise saturation
			// at full value, and columns 6 to 11 keep full saturation while value falls, from 1 to
			// about 0.17.
			float hue = (row - 1) * 1f / (ColorGridSize - 1);
			float saturation = Mathf.Clamp(Mathf.Lerp(0.15f, 2f, column * 1f / ColorGridSize), 0, 1);
			float value = Mathf.Clamp(Mathf.Lerp(2f, 0, column * 1f / ColorGridSize), 0, 1);
			// Row 0 is grayscale: saturation 0 makes the hue irrelevant, and value runs from 1 in
			// column 0 down to 1/12.
			if (row == 0)
			{
				saturation = 0;
				value = 1f - column * 1f / ColorGridSize;
			}
			pickers[index].GetComponent<Image>().color = Color.HSVToRGB(hue, saturation, value);
		}
		GameObject horizontalLine = GridHorizontal.transform.GetChild(0).gameObject;
		GameObject verticalLine = GridVertical.transform.GetChild(0).gameObject;
		// One template line already exists, so adding kPixelsPerSide - 2 gives kPixelsPerSide - 1
		// interior lines (15 for a 16 grid).
		for (int index = 1; index < kPixelsPerSide - 1; index++)
		{
			GameObject newHorizontal = Instantiate(horizontalLine);
			GameObject newVertical = Instantiate(verticalLine);
			newHorizontal.transform.SetParent(GridHorizontal.transform);
			newVertical.transform.SetParent(GridVertical.transform);
			newHorizontal.transform.localPosition = Vector3.zero;
			newVertical.transform.localPosition = Vector3.zero;
			newHorizontal.transform.localScale = Vector3.one;
			newVertical.transform.localScale = Vector3.one;
		}
		RectTransform horizontalRect = GridHorizontal.GetComponent<RectTransform>();
		GridLayoutGroup horizontalGrid = GridHorizontal.GetComponent<GridLayoutGroup>();
		Vector2 horizontalCellSize = horizontalGrid.cellSize;
		horizontalCellSize.x = horizontalRect.rect.width;
		horizontalGrid.cellSize = horizontalCellSize;
		Vector2 horizontalSpacing = horizontalGrid.spacing;
		horizontalSpacing.y = horizontalRect.rect.width / kPixelsPerSide - horizontalGrid.cellSize.y;
		horizontalGrid.spacing = horizontalSpacing;
		RectTransform verticalRect = GridVertical.GetComponent<RectTransform>();
		GridLayoutGroup verticalGrid = GridVertical.GetComponent<GridLayoutGroup>();
		Vector2 verticalCellSize = verticalGrid.cellSize;
		verticalCellSize.y = verticalRect.rect.height;
		verticalGrid.cellSize = verticalCellSize;
		Vector2 verticalSpacing = verticalGrid.spacing;
		verticalSpacing.x = verticalRect.rect.width / kPixelsPerSide - verticalGrid.cellSize.x;
		verticalGrid.spacing = verticalSpacing;
		// Must come after the pickers are colored, since the palette is read from their Image
		// colors.
		ColorLoad();
	}

	private void ColorLoad (  )
	{
		// The palette is static and built once from the first instance's picker images. Later
		// Initialize calls keep it, even if ColorGridSize differs. Each instance gets its drawing.
		if (curDraw == null)
		{
			curDraw = new int[kPixelsPerSide * kPixelsPerSide];
		}
		if (kColors != null)
		{
			return;
		}
		kColors = new Color[ColorHolder.transform.childCount];
		for (int i = 0; i < kColors.Length; i++)
		{
			Image image = ColorHolder.transform.GetChild(i).gameObject.GetComponent<Image>();
			kColors[i] = image.color;
		}
	}

	public virtual void LoadDraw ( string drawStr  )
	{
		// Needs Initialize first: curDraw and kColors are created there.
		ADrawLoad(curDraw, drawStr);
		// The texture is made on the first load and repainted from curDraw on every load.
		if (!curTex)
		{
			curTex = new Texture2D(kPixelsPerSide, kPixelsPerSide, TextureFormat.ARGB32, false);
			curTex.filterMode = FilterMode.Point;
		}
		Color[] colors = new Color[kPixelsPerSide * kPixelsPerSide];
		for (int index = 0; index < curDraw.Length && index < colors.Length; index++)
		{
			if (curDraw[index] == (-1))
			{
				colors[index] = new Color(0, 0, 0, 0);
			}
			else
			{
				// Every index other than -1 must be within kColors, or this throws.
				colors[index] = kColors[curDraw[index]];
			}
		}
		curTex.SetPixels(colors);
		curTex.Apply();
		DrawSpace.sprite = Sprite.Create(curTex, new Rect(0, 0, kPixelsPerSide, kPixelsPerSide), new Vector2(0.5f, 0.5f), (float)kPixelsPerSide);
	}

	public virtual void ShowDraw ( Action callback  )
	{
		ShowDraw(true, callback);
	}

	public virtual void ShowDraw ( bool ShowBackButton, Action callback  )
	{
		curDrawCallback = callback;
		SetSize(0);
		// Clears the previous cell so the first touch does not draw a line from an old position.
		lastTouchPos.x = (-11339911);
		if (DrawBack != null)
		{
			DrawBack.SetActive(ShowBackButton);
		}
		DrawEraserHighlight.SetActive(false);
		DrawUndo.interactable = false;
		DrawRedo.interactable = false;
		if (undoStack == null)
		{
			undoStack = new Stack<DrawAction>();
			redoStack = new Stack<DrawAction>();
		}
		undoStack.Clear();
		redoStack.Clear();
		// chosenRows starts as zeros, and rows are drawn from 1 to ColorGridSize - 1, so the zero
		// slots never collide. This gives at most ColorGridSize - 1 distinct rows; with more
		// swatches than that, the while loop would never find a free row.
		int[] chosenRows = new int[DrawColors.Length];
		for (int index = 0; index < DrawColors.Length; index++)
		{
			int row = 0;
			bool taken = true;
			while (taken)
			{
				taken = false;
				row = UnityEngine.Random.Range(1, ColorGridSize);
				for (int other = 0; other < chosenRows.Length; other++)
				{
					if (chosenRows[other] == row)
					{
						taken = true;
					}
				}
			}
			chosenRows[index] = row;
			// Column ColorGridSize / 2 is the first fully saturated, full-value cell of that row,
			// so each swatch starts as a pure hue.
			DrawColors[index].color = kColors[ColorGridSize / 2 + ColorGridSize * row];
		}
		UpdatePreview();
		DrawMenu.SetActive(true);
	}

	/// <summary>
	/// With 16 per side, aspot 37 is x 5, y 2. The texture is changed but not applied;
	/// UpdatedDrawing must follow.
	/// </summary>
	private void DrawSetPixel ( int aspot, int col  )
	{
		int pixelX = aspot % kPixelsPerSide;
		int pixelY = aspot / kPixelsPerSide;
		curDraw[aspot] = col;
		Color color = default(Color);
		if (col == (-1))
		{
			color = new Color(0, 0, 0, 0);
		}
		else
		{
			color = kColors[col];
		}
		curTex.SetPixel(pixelX, pixelY, color);
	}

	private void DrawAt ( Vector2 dpt, int whichCol, List<int> allSpots, List<int> allColors  )
	{
		// A point outside the canvas breaks the line, so the next inside point starts fresh
		// instead of connecting across the gap.
		if (dpt.x <= (-DrawSpace.rectTransform.sizeDelta.x / 2) || dpt.x >= (DrawSpace.rectTransform.sizeDelta.x / 2) || dpt.y <= (-DrawSpace.rectTransform.sizeDelta.y / 2) || dpt.y >= (DrawSpace.rectTransform.sizeDelta.y / 2))
		{
			lastTouchPos.x = (-11339911);
			return;
		}
		
		float cellWidth = DrawSpace.rectTransform.sizeDelta.x / kPixelsPerSide;
		float cellHeight = DrawSpace.rectTransform.sizeDelta.y / kPixelsPerSide;
		// rect.x is the left edge in local space. For a 320-wide rect with rect.x -160 and 16
		// cells, dpt.x -150 gives (10)/20 = cell 0.
		int cellX = (int)((dpt.x - DrawSpace.rectTransform.rect.x) / cellWidth);
		int cellY = (int)((dpt.y - DrawSpace.rectTransform.rect.y) / cellHeight);
		Vector2 cell = new Vector2(cellX, cellY);
		// Staying inside the same cell draws nothing new.
		if (lastTouchPos == cell)
		{
			return;
		}
		
		if (lastTouchPos.x == (-11339911))
		{
			lastTouchPos = cell;
		}
		List<int> spots = new List<int>();
		// The line is walked from the new cell back toward the previous one. Each pixel therefore
		// steps along whichever axis changes more, with error starting at -1.
		Vector2 delta = lastTouchPos - cell;
		float error = -1f;
		float slope = 0;
		if (delta.x != 0)
		{
			slope = Mathf.Abs(delta.y / delta.x);
		}
		int stepX = 1;
		int stepY = 1;
		if (delta.x < 0)
		{
			stepX = (-1);
		}
		else if (delta.x == 0)
		{
			stepX = 0;
		}
		if (delta.y < 0)
		{
			stepY = (-1);
		}
		int edge = 0;
		Vector2 offset = default(Vector2);
		int spotX = 0;
		int spotY = 0;
		// Moves the end marker one step past the previous cell so the do-while also plots that
		// cell. From last (5,2) to cell (2,3), it plots (2,3), (3,3), (4,3) and (5,2), then stops
		// at x 6. For a first touch, delta is zero and exactly one cell is plotted.
		lastTouchPos += new Vector2(stepX, stepY);
		if (!(slope > 1f) && delta.x != 0)
		{
			do
			{
				spotX = cellX;
				spotY = cellY;
				edge = 0;
				if (cellX == 0 || cellX == kPixelsPerSide - 1)
				{
					edge = 1;
				}
				if (cellY == 0 || cellY == kPixelsPerSide - 1)
				{
					edge += 2;
				}
				// The large brush paints a 2x2 block. Its anchor moves left or down when the touch
				// is in the lower or left half of the cell, except on an edge. Edge bit 1 marks an
				// x edge and value 2 a y edge; the far-edge checks keep the block inside the grid.
				if (curSize == 1)
				{
					if (OffsetToggle == null || OffsetToggle.isOn)
					{
						// The fraction of dpt past the left and bottom of the cell being plotted;
						// for the touched cell itself it lies between 0 and 1.
						float offsetX = (dpt.x - DrawSpace.rectTransform.rect.x) / cellWidth - cellX;
						float pointY = dpt.y;
						Rect drawRect = DrawSpace.rectTransform.rect;
						offset = new Vector2(offsetX, (pointY - drawRect.y) / cellHeight - cellY);
						if (offset.x < 0.5f && edge % 2 != 1)
						{
							spotX--;
						}
						if (offset.y < 0.5f && edge < 2)
						{
							spotY--;
						}
						if (spotX == kPixelsPerSide - 1)
						{
							spotX--;
						}
						if (spotY == kPixelsPerSide - 1)
						{
							spotY--;
						}
					}
					if (spotX + 1 < kPixelsPerSide)
					{
						spots.Add(spotX + 1 + spotY * kPixelsPerSide);
						if (spotY + 1 < kPixelsPerSide)
						{
							spots.Add(spotX + 1 + (spotY + 1) * kPixelsPerSide);
						}
					}
					if (spotY + 1 < kPixelsPerSide)
					{
						spots.Add(spotX + (spotY + 1) * kPixelsPerSide);
					}
				}
				spots.Add(spotX + spotY * kPixelsPerSide);
				error += slope;
				if (!(error < 0))
				{
					cellY += stepY;
					error--;
				}
				cellX += stepX;
			}
			while (cellX != lastTouchPos.x);
		}
		else
		{
			if (delta.y != 0)
			{
				slope = Mathf.Abs(delta.x / delta.y);
			}
			else
			{
				slope = 0;
			}
			do
			{
				spotX = cellX;
				spotY = cellY;
				edge = 0;
				if (cellX == 0 || cellX == kPixelsPerSide - 1)
				{
					edge = 1;
				}
				if (cellY == 0 || cellY == kPixelsPerSide - 1)
				{
					edge += 2;
				}
				if (curSize == 1)
				{
					if (OffsetToggle == null || OffsetToggle.isOn)
					{
						float offsetX = (dpt.x - DrawSpace.rectTransform.rect.x) / cellWidth - cellX;
						float pointY = dpt.y;
						Rect drawRect = DrawSpace.rectTransform.rect;
						offset = new Vector2(offsetX, (pointY - drawRect.y) / cellHeight - cellY);
						if (offset.x < 0.5f && edge % 2 != 1)
						{
							spotX--;
						}
						if (offset.y < 0.5f && edge < 2)
						{
							spotY--;
						}
						if (spotX == kPixelsPerSide - 1)
						{
							spotX--;
						}
						if (spotY == kPixelsPerSide - 1)
						{
							spotY--;
						}
					}
					if (spotX + 1 < kPixelsPerSide)
					{
						spots.Add(spotX + 1 + spotY * kPixelsPerSide);
						if (spotY + 1 < kPixelsPerSide)
						{
							spots.Add(spotX + 1 + (spotY + 1) * kPixelsPerSide);
						}
					}
					if (spotY + 1 < kPixelsPerSide)
					{
						spots.Add(spotX + (spotY + 1) * kPixelsPerSide);
					}
				}
				spots.Add(spotX + spotY * kPixelsPerSide);
				error += slope;
				if (!(error < 0))
				{
					cellX += stepX;
					error--;
				}
				cellY += stepY;
			}
			while (cellY != lastTouchPos.y);
		}

		// Spots can repeat where brush blocks overlap. Each copy records the color it had just
		// before, which is why Undo replays them backwards.
		foreach (int spot in spots)
		{
			allSpots.Add(spot);
			allColors.Add(curDraw[spot]);
			DrawSetPixel(spot, whichCol);
		}
		UpdatedDrawing();
		// Restores the real cell, undoing the one-step overshoot, for the next comparison.
		lastTouchPos = cell;
	}

	public virtual void UpdatedDrawing (  )
	{
		curTex.Apply();
		// A new sprite is made on every stroke step, so the previous one is destroyed here.
		Destroy(DrawSpace.sprite);
		DrawSpace.sprite = Sprite.Create(curTex, new Rect(0, 0, kPixelsPerSide, kPixelsPerSide), new Vector2(0.5f, 0.5f), (float)kPixelsPerSide);
		UpdatePreview();
	}

	public virtual void UpdatePreview (  )
	{
		// A 2D preview takes precedence. Otherwise the 3D mesh is rebuilt from the whole drawing
		// and the old mesh is destroyed.
		if (DrawPreviewDraw != null)
		{
			DrawPreviewDraw.sprite = DrawSpace.sprite;
		}
		else if (DrawPreview3D != null)
		{
			if (PreviewMesh)
			{
				Destroy(PreviewMesh);
			}
			PreviewMesh = DrawStrToMesh(CurDrawString());
			DrawPreview3D.GetComponent<MeshFilter>().mesh = PreviewMesh;
		}
	}

	public virtual void ColorPickerHide (  )
	{
		gameObject.SendMessage("ColorPickerClosedNoSave", SendMessageOptions.DontRequireReceiver);
		ColorMenu.SetActive(false);
	}

	public virtual void ColorPickerPick ( int col  )
	{
		// A negative curColorChooser is set only by ColorPickerShow; the palette index then goes
		// to that caller instead of the swatches.
		if (curColorChooser < 0 && curColorCallback != null)
		{
			curColorCallback(col);
		}
		else
		{
			// Moves the chosen color to the front swatch. With [A,B,C,D], picking C gives
			// [C,A,B,D]; picking an unlisted E drops the last swatch and gives [E,A,B,C].
			int found = 0;
			for (; found < DrawColors.Length; found++)
			{
				if (DrawColors[found].color == kColors[col])
				{
					break;
				}
			}
			if (found == DrawColors.Length)
			{
				found--;
			}
			for (int index = found; index > 0; index--)
			{
				DrawColors[index].color = DrawColors[index - 1].color;
			}
			DrawColors[0].color = kColors[col];
			HitDrawColor(0);
		}
		// Runs after HitDrawColor, so the color menu ends closed even if HitDrawColor opened it.
		ColorMenu.SetActive(false);
	}

	public virtual void Undo (  )
	{
		// The count is taken before the pop, so a count of 1 means the stack is now empty.
		int count = undoStack.Count;
		if (count <= 0)
		{
			return;
		}
		DrawAction action = undoStack.Pop();
		for (int index = action.spots.Length - 1; index >= 0; index--)
		{
			// cols[index + 1] is the color spots[index] had before the stroke. Going in reverse
			// makes the oldest value of a repeated spot win.
			DrawSetPixel(action.spots[index], action.cols[index + 1]);
		}
		UpdatedDrawing();
		if (count <= 1)
		{
			DrawUndo.interactable = false;
		}
		redoStack.Push(action);
		DrawRedo.interactable = true;
	}

	public virtual void Redo (  )
	{
		int count = redoStack.Count;
		if (count <= 0)
		{
			return;
		}
		DrawAction action = redoStack.Pop();
		for (int index = 0; index < action.spots.Length; index++)
		{
			// cols[0] is the stroke color, painted over every recorded spot.
			DrawSetPixel(action.spots[index], action.cols[0]);
		}
		UpdatedDrawing();
		if (count <= 1)
		{
			DrawRedo.interactable = false;
		}
		undoStack.Push(action);
		DrawUndo.interactable = true;
	}

	public virtual void SetSize ( int Size  )
	{
		// DrawAt treats 1 as the 2x2 brush and anything else as a single cell.
		curSize = Size;
		if (DrawSizerSmallHighlight != null && DrawSizerLargeHighlight != null)
		{
			if (Size == 0)
			{
				DrawSizerSmallHighlight.SetActive(true);
				DrawSizerLargeHighlight.SetActive(false);
			}
			else
			{
				DrawSizerSmallHighlight.SetActive(false);
				DrawSizerLargeHighlight.SetActive(true);
			}
		}
	}

	public virtual void HitDrawColor ( int colDr  )
	{
		// While the eraser is active, pressing any swatch only switches back to color mode; the
		// swatch order stays the same.
		if (DrawEraserHighlight.activeSelf)
		{
			DrawColor0Highlight.SetActive(true);
			DrawEraserHighlight.SetActive(false);
		}
		else if (colDr == 0)
		{
			curColorChooser = colDr;
			if (DrawColorPickerButton == null)
			{
				ColorMenu.SetActive(true);
			}
		}
		else
		{
			// Rotates the pressed swatch to the front. With [A,B,C,D], index 2 gives [C,A,B,D].
			Color picked = DrawColors[colDr].color;
			for (int index = colDr; index > 0; index--)
			{
				DrawColors[index].color = DrawColors[index - 1].color;
			}
			DrawColors[0].color = picked;
		}
	}

	public NDraw (  )
	{
		allDrawSpots = new List<int>();
		allDrawColors = new List<int>();
		ColorGridSize = 12;
	}

	public Canvas UICanvas;
	public GameObject DrawMenu;
	public Image DrawSpace;
	public Image[] DrawColors;
	public Button DrawUndo;
	public Button DrawRedo;
	public GameObject DrawSizerSmallHighlight;
	public GameObject DrawSizerLargeHighlight;
	public Image DrawPreviewDraw;
	public GameObject DrawPreview3D;
	public GameObject ColorMenu;
	public GameObject ColorHolder;
	public GameObject GridHorizontal;
	public GameObject GridVertical;
	public GameObject DrawColorPickerButton;
	public Toggle OffsetToggle;
	private Menus Menu;
	/// <summary>
	/// Palette indexes for each cell, row by row from the bottom, with -1 meaning transparent.
	/// </summary>
	private int[] curDraw;
	private Texture2D curTex;
	private int curSize;
	private Stack<DrawAction> undoStack;
	private Stack<DrawAction> redoStack;
	private List<int> allDrawSpots;
	/// <summary>
	/// Stroke color first, then the previous color of each entry in allDrawSpots.
	/// </summary>
	private List<int> allDrawColors;
	private Action curDrawCallback;
	private int curActionColor;
	/// <summary>
	/// Negative routes picker choices to curColorCallback; 0 routes them to the swatches.
	/// </summary>
	private int curColorChooser;
	private Action<int> curColorCallback;
	public GameObject DrawEraserHighlight;
	public GameObject DrawColor0Highlight;
	public GameObject DrawBack;
	/// <summary>
	/// Holds the last drawn cell as cell coordinates. An x of -11339911 marks that there is no
	/// previous cell.
	/// </summary>
	private Vector2 lastTouchPos;
	private Mesh PreviewMesh;
	public int ColorGridSize;
}
