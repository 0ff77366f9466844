/*
 * Palette button for one part in the stage editor. Start caches the StageEditLogic that every
 * handler shares and records the button's position one frame later. A click goes to SetItem, which
 * either makes this part current or toggles eraser mode. Selection, layer, touch flags and the
 * delete button tint all live on StageEditLogic. Holding the button starts OnLongPress, which sets
 * isLongPress, and while that flag is set clicks are ignored until OnRelease clears it.
 */
using UnityEngine;
using System.Collections;
using Utilities.Jallerio;

public class ClickParts : MonoBehaviour
{
	public string partsKey;

	public UILabel countLabel;

	public GameObject extraCount;

	public UILabel extraCountLabel;

	public UILabel costLabel;

	public UISprite frame;

	public UISprite imgCountFrame;

	public UISprite imgCoinFrame;
	
	public UISprite imgCharacter;

	public UISprite imgRareFrame;
	
	public UI2DSprite image;

	public SelectState SelectedStateEraserParts;

	public StringDelegate longPressDelegate;

	public GameObject selectedParts;
	
	StageEditLogic mStageEditLogic;
	
	public Sprite close, editDelete;

	bool isPressing = false;
	bool isLongPress = false;

	public Animator anime;

	public Vector3 initPos;

	public Texture frameWithoutCount;
	
	public UITexture imgFrame;
	// Use this for initialization
	IEnumerator Start ()
	{
		mStageEditLogic = FindObjectOfType<StageEditLogic> ();
		// Waits one frame, so initPos is recorded one frame after Start begins rather than at
		// Start.
		yield return 0;
		initPos = transform.position;
		gameObject.SetActive (true);
	}

	public void OnClickParts ()
	{
		// isLongPress is set once a hold passes one second, so the click that ends a long press
		// does not select the part.
		if (!isLongPress) {
			SetItem ();
		}
	}

	//部品ボタンのオブジェクト名を変更
	public void SetItem ()
	{
		if (mStageEditLogic != null) {
			// Clicking the part that is already current does nothing, unless eraser mode is on;
			// then it falls through, turns the eraser off and reselects the part.
			if (mStageEditLogic.currentParts == this && mStageEditLogic.eraserParts.SelectedStateEraserParts != SelectState.Selected) {
				return;
			}
			mStageEditLogic.isTouchMove = false;
			Parts parts = PartsManager.FindPartsFromCache (partsKey);
				
			EditItem editItem = FindObjectOfType<EditItem> ();



			if (partsKey != DefaultPartsKey.Eraser) {
				// Picking a normal part leaves eraser mode and resets the delete button tint to
				// white.
				if (mStageEditLogic.eraserParts.SelectedStateEraserParts == SelectState.Selected) {
					mStageEditLogic.eraserParts.SelectedStateEraserParts = SelectState.Unselected;
					mStageEditLogic.deleteButton.defaultColor = Color.white;
				}
				SoundManager.PlaySE ("SelectItem");
				editItem.editPartsKey = partsKey;
				mStageEditLogic.SetPartsItem (gameObject, parts);
				// EraserCancel later gives this key back to EditItem.
				mStageEditLogic.OldPartkey = partsKey;
				
				// BGSeal parts are edited on the FRAME layer and every other category on STAGE.
				mStageEditLogic.SetLayer (parts.category == PartsCategory.BGSeal ? StageLayer.FRAME : StageLayer.STAGE);
				if (mStageEditLogic.currentParts != null) {
					//アニメーションリセット用
					if (anime != null && mStageEditLogic.currentParts != this) {
						mStageEditLogic.ResetSelectedAnimation ();
					}
				}
				//選択アニメーション付与用
				if (anime != null) {
					// Marks this entry as selected by turning on its animation and tinting the
					// rare frame and the button yellow.
					anime.SetBool ("PlayAnimation", true);
					imgRareFrame.color = Color.yellow;
					GetComponent<UIButton>().defaultColor = Color.yellow;
				}
				mStageEditLogic.currentParts = this;
				
			} else if (partsKey == DefaultPartsKey.Eraser) {
				// The eraser button toggles: if selected it turns off, otherwise it turns on.
				if (SelectedStateEraserParts == SelectState.Selected) {
					//前状態保存用
					SelectedStateEraserParts = SelectState.Unselected;
					mStageEditLogic.deleteButton.defaultColor = Color.white; //マルバツボタン
				} else {
					// isClickingEraser is true for 0.1 seconds after the eraser is switched on.
					mStageEditLogic.isClickingEraser = true;
					CoroutineCommon.CallWaitForSeconds(0.1f,delegate {
							mStageEditLogic.isClickingEraser = false;
					});
					SelectedStateEraserParts = SelectState.Selected;
					mStageEditLogic.deleteButton.defaultColor = Color.yellow; //マルバツボタン
					//アニメーションリセット用
					mStageEditLogic.ResetSelectedAnimation ();
				}
				
				if (SelectedStateEraserParts == SelectState.Selected) {
					SoundManager.PlaySE ("SelectItem");
					// Turning the eraser on toggles player-position editing off and marks it
					// Canceled, so turning the eraser off can call clickEditPos again to restore
					// it.
					if(mStageEditLogic.SelectedStateEditPlayerPos == SelectState.Selected){
						mStageEditLogic.clickEditPos();
						mStageEditLogic.SelectedStateEditPlayerPos = SelectState.Canceled;
					}
					mStageEditLogic.SetLayer (StageLayer.STAGE);
					editItem.editPartsKey = partsKey;
				} else {
					if(mStageEditLogic.SelectedStateEditPlayerPos == SelectState.Canceled){
						mStageEditLogic.clickEditPos();
					}
					SoundManager.PlaySE ("ButtonNegative");
					mStageEditLogic.SetLayer (parts.category == PartsCategory.BGSeal ? StageLayer.FRAME : StageLayer.STAGE);
					mStageEditLogic.currentParts = null;
					// With the eraser off, no part is current and EditItem gets the key "-1".
					editItem.editPartsKey = "-1";
				}
				mStageEditLogic.setDeleteSprite();
			} else {
				mStageEditLogic.SetLayer (StageLayer.STAGE);
			}
		}	
	}

	public void EraserCancel(){
		// Restores the layer for this entry's category and EditItem's key from OldPartkey. The
		// eraser's selected state is left as it is.
		Parts parts = PartsManager.FindPartsFromCache (partsKey);
		EditItem editItem = FindObjectOfType<EditItem> ();
		mStageEditLogic.SetLayer (parts.category == PartsCategory.BGSeal ? StageLayer.FRAME : StageLayer.STAGE);
		editItem.editPartsKey = mStageEditLogic.OldPartkey;
		mStageEditLogic.setDeleteSprite();
	}

	public void SetSprite() {
		if (SelectedStateEraserParts == SelectState.Selected) {
			// While eraser mode is on, the image shows the close sprite; otherwise it shows the
			// delete sprite.
			image.sprite2D = close;
		} else {
			image.sprite2D = editDelete;
		}
	}

	IEnumerator OnLongPress() {
		float pressTime = 0;

		while(isPressing)
		{
			// Adds up frame time while the button is held. At 60 fps the total passes 1 after
			// about 61 frames, then the delegate fires once and the loop ends. If the button is
			// released sooner, the loop exits without firing.
			pressTime += Time.deltaTime;

			if(pressTime > 1f)
			{
				isLongPress = true;
				if(longPressDelegate != null){
					longPressDelegate(partsKey);
				}
				break;
			}
			yield return null;
		}
		yield return null;
	}
	
	public void OnPress(bool isPress){
		if (isPress) {
			mStageEditLogic.isTouchUIFrame = true;
		} else {
			mStageEditLogic.isTouchUIFrame = false;
		}
		
		Parts parts = PartsManager.FindPartsFromCache (partsKey);
		// Long press only applies to parts found in the cache whose category is neither Block nor
		// Other.
		if (parts != null && parts.category != PartsCategory.Block && parts.category != PartsCategory.Other) {
			isPressing = true;
			
			StartCoroutine (OnLongPress ());
		}
	}
	
	IEnumerator UIPressRemoveEvent () {
		// Sets isTouchUIFrame true for exactly one frame.
		mStageEditLogic.isTouchUIFrame = true;
		yield return 0;
		mStageEditLogic.isTouchUIFrame = false;
	}
			
	public void OnRelease(){

		// Clearing both flags stops a running OnLongPress loop and lets the next click select
		// again.
		isPressing = false;
		isLongPress = false;
		mStageEditLogic.isTouchUIFrame = false;
	}
}
