/*
 * Wraps the music favorite and search commands. Public methods show a loading spinner and send a
 * request, and replies come back through four response handlers that raise the matching success
 * event and then hide the spinner. Handler errors, a failed send or bad received data also hide
 * the spinner, and handler errors additionally show a localized message. The handlers are static,
 * so all instances share them, and they stay bound to the first instance that runs OnInited.
 */
using Script.Manager.Net;
using Script.Net;
using Script.UILogic.Common;
using Script.UILogic.Component;
using System;
using UnityEngine;

namespace Script.Module
{
	public class RemoteMusicModule : GameModuleBase
	{
		public event Action<FavoriteCallbackMessage> OnAddFavoriteSuccess;
		public event Action<FavoriteCallbackMessage> OnRemoveFavoriteSuccess;
		public event Action<RemoteMusicListCallbackMessage> OnSearchSuccess;
		public event Action<FavoriteMusicListCallbackMessage> OnFavoriteListSuccess;

		/// <summary>
		/// Static and created only when null, so their success and error methods belong to
		/// whichever instance initialized them first; they do not raise the events of any later
		/// instance.
		/// </summary>
		private static NetResponseHandler<FavoriteCallbackMessage> addFavoriteHandler;
		private static NetResponseHandler<FavoriteCallbackMessage> removeFavoriteHandler;
		private static NetResponseHandler<RemoteMusicListCallbackMessage> searchHandler;
		private static NetResponseHandler<FavoriteMusicListCallbackMessage> favoriteListHandler;

		protected override void OnInited()
		{
			if (addFavoriteHandler == null)
			{
				addFavoriteHandler = new NetResponseHandler<FavoriteCallbackMessage>(CmdId.AddFavoriteRes);
				addFavoriteHandler.OnErrorEvent += OnAddFavoriteError;
				addFavoriteHandler.OnSuccessEvent += AddFavoriteHandler_OnSuccessEvent;
			}

			if (removeFavoriteHandler == null)
			{
				removeFavoriteHandler = new NetResponseHandler<FavoriteCallbackMessage>(CmdId.RemoveFavoriteRes);
				removeFavoriteHandler.OnErrorEvent += OnRemoveFavoriteError;
				removeFavoriteHandler.OnSuccessEvent += RemoveFavoriteHandler_OnSuccessEvent;
			}

			if (searchHandler == null)
			{
				searchHandler = new NetResponseHandler<RemoteMusicListCallbackMessage>(CmdId.SearchMusic);
				searchHandler.OnErrorEvent += OnRequestError;
				searchHandler.OnSuccessEvent += SearchHandler_OnSuccessEvent;
			}

			if (favoriteListHandler == null)
			{
				favoriteListHandler = new NetResponseHandler<FavoriteMusicListCallbackMessage>(CmdId.FavoriteResList);
				favoriteListHandler.OnErrorEvent += OnRequestError;
				favoriteListHandler.OnSuccessEvent += FavoriteListHandler_OnSuccessEvent;
			}

			// Added once per instance, because Init runs OnInited only once; both events only hide
			// the spinner.
			NetManager.GetInstance().NetworkSendErrorEvent += OnNetworkErrorEvent;
			NetManager.GetInstance().ReceiveDataErrorEvent += OnReceiveDataErrorEvent;
		}

		/// <summary>
		/// Raises the public event before hiding the spinner, so subscribers run while the spinner
		/// is still visible.
		/// </summary>
		private void AddFavoriteHandler_OnSuccessEvent(FavoriteCallbackMessage obj)
		{
			OnAddFavoriteSuccess?.Invoke(obj);
			OnCommonSuccess(obj);
		}

		private void RemoveFavoriteHandler_OnSuccessEvent(FavoriteCallbackMessage obj)
		{
			OnRemoveFavoriteSuccess?.Invoke(obj);
			OnCommonSuccess(obj);
		}

		private void FavoriteListHandler_OnSuccessEvent(FavoriteMusicListCallbackMessage obj)
		{
			OnFavoriteListSuccess?.Invoke(obj);
			OnCommonSuccess(obj);
		}

		private void SearchHandler_OnSuccessEvent(RemoteMusicListCallbackMessage obj)
		{
			OnSearchSuccess?.Invoke(obj);
			OnCommonSuccess(obj);
		}

		public void AddFavorite(long resId, int type)
		{
			PromptRotation.Show();
			NetManager.GetInstance().SendCmdRequest(new AddFavoriteMusicMessage(resId, type));
		}

		public void RemoveFavorite(long resId, int type)
		{
			PromptRotation.Show();
			NetManager.GetInstance().SendCmdRequest(new RemoveFavoriteMusicMessage(resId, type));
		}

		public void Search(int pageNo, int pageSize, string q = null)
		{
			PromptRotation.Show();
			NetManager.GetInstance().SendCmdRequest(new SearchMusicMessage(pageNo, pageSize, q));
		}

		/// <summary>
		/// Unlike the other requests, this one does not show the spinner, although its success
		/// handler still hides it.
		/// </summary>
		public void GetFavorites(int type)
		{
			NetManager.GetInstance().SendCmdRequest(new FavoriteMusicListMessage(type));
		}

		private void OnAddFavoriteError(int code, string error)
		{
			OnRequestError(code, error);
		}

		private void OnRemoveFavoriteError(int code, string error)
		{
			OnRequestError(code, error);
		}

		/// <summary>
		/// Hides the spinner, then maps the server code and message to a text key through NetError
		/// and shows that text; the add and remove error handlers both end here.
		/// </summary>
		private void OnRequestError(int code, string error)
		{
			PromptRotation.Hide();
			PromptText.ShowWithKey(NetError.GetErrorMessageKey(code, error));
		}

		private void OnCommonSuccess(object msg)
		{
			PromptRotation.Hide();
		}

		private void OnReceiveDataErrorEvent()
		{
			PromptRotation.Hide();
		}

		private void OnNetworkErrorEvent()
		{
			PromptRotation.Hide();
		}
	}
}
