using System;
using System.Collections.Generic;
using UnityEngine;
using UniRx;

/// <summary>
/// Observable api access function.
/// </summary>
public static class ObservableApis
{
	#region Public				___________________________________________________________

	/// <summary>
	/// Represents the status result.
	/// </summary>
	public sealed class StatusResult
	{
		/// <summary>
		/// This wraps the parsed response and parses each property again on every read. A malformed
		/// field therefore throws where the property is read, not inside the observable chain.
		/// </summary>
		private readonly Dictionary<string, object> root;

		/// <summary>
		/// Initializes a new instance of the <see cref="ObservableApis.StatusResult"/> class.
		/// </summary>
		/// <param name="root">Root.</param>
		public StatusResult(Dictionary<string, object> root)
		{
			this.root = root;
		}

		/// <summary>
		/// Gets the root.
		/// </summary>
		/// <value>The root.</value>
		public Dictionary<string, object> Root
		{
			get
			{
				return this.root;
			}
		}


		/// <summary>
		/// Gets the service status.
		/// </summary>
		/// <value>The service status.</value>
		public CheckUpdateVersion.ServiceStatus ServiceStatus
		{
			get
			{
				// The value goes through ToString so a JSON number and a numeric string both
				// parse. A missing key throws KeyNotFoundException and a non-integer throws
				// FormatException. The enum cast does not check that the number is a defined
				// member.
				return (CheckUpdateVersion.ServiceStatus)int.Parse(this.root["status"].ToString());
			}
		}

		/// <summary>
		/// Gets the update status.
		/// </summary>
		/// <value>The update status.</value>
		public CheckUpdateVersion.UpdateStatus UpdateStatus
		{
			get
			{
				return (CheckUpdateVersion.UpdateStatus)int.Parse(this.root["update"].ToString());
			}
		}

		/// <summary>
		/// Gets the version.
		/// </summary>
		/// <value>The version.</value>
		public string Version
		{
			get
			{
				return this.root["version"].ToString();
			}
		}

		/// <summary>
		/// Gets the message.
		/// </summary>
		/// <value>The message.</value>
		public string Message
		{
			get
			{
				return this.root["message"].ToString();
			}
		}

	}

	/// <summary>
	/// Represents the add coins result.
	/// </summary>
	public sealed class AddCoinsResult
	{
		/// <summary>
		/// Each coin property parses its string on every read. int.Parse throws on text that is not
		/// a whole number.
		/// </summary>
		private readonly Dictionary<string, object> root;

		/// <summary>
		/// Initializes a new instance of the <see cref="ObservableApis.AddCoinsResult"/> class.
		/// </summary>
		/// <param name="root">Root.</param>
		public AddCoinsResult(Dictionary<string, object> root)
		{
			// The result keeps a reference to the parsed response dictionary, and Root exposes
			// that same dictionary.
			this.root = root;
		}

		/// <summary>
		/// Gets the root.
		/// </summary>
		/// <value>The root.</value>
		public Dictionary<string, object> Root
		{
			get
			{
				return this.root;
			}
		}

		/// <summary>
		/// Gets the paid coins.
		/// </summary>
		/// <value>The paid coins.</value>
		public int PaidCoins
		{
			get
			{
				return int.Parse(root.GetString("paid_coin"));
			}
		}
	
		/// <summary>
		/// Gets the free coins.
		/// </summary>
		/// <value>The free coins.</value>
		public int FreeCoins
		{
			get
			{
				return int.Parse(root.GetString("free_coin"));
			}
		}

	}

	/// <summary>
	/// Represents fetch coins result.
	/// </summary>
	public sealed class FetchCoinsResult
	{
		private readonly Dictionary<string, object> root;

		/// <summary>
		/// Initializes a new instance of the <see cref="ObservableApis.FetchCoinsResult"/> class.
		/// </summary>
		/// <param name="root">Root.</param>
		public FetchCoinsResult(Dictionary<string, object> root)
		{
			this.root = root;
		}

		/// <summary>
		/// Gets the root.
		/// </summary>
		/// <value>The root.</value>
		public Dictionary<string, object> Root
		{
			get
			{
				return this.root;
			}
		}

		/// <summary>
		/// Gets the paid coins.
		/// </summary>
		/// <value>The paid coins.</value>
		public int PaidCoins
		{
			get
			{
				return int.Parse(root.GetString("paid_coin"));
			}
		}
			
		/// <summary>
		/// Gets the free coins.
		/// </summary>
		/// <value>The free coins.</value>
		public int FreeCoins
		{
			get
			{
				return int.Parse(root.GetString("free_coin"));
			}
		}

	}

	/// <summary>
	/// Represents the consume coins result.
	/// </summary>
	public sealed class ConsumeCoinsResult
	{
		private readonly Dictionary<string, object> root;

		/// <summary>
		/// Initializes a new instance of the <see cref="ObservableApis.ConsumeCoinsResult"/> class.
		/// </summary>
		/// <param name="root">Root.</param>
		public ConsumeCoinsResult(Dictionary<string, object> root)
		{
			this.root = root;
		}

		/// <summary>
		/// Gets the root.
		/// </summary>
		/// <value>The root.</value>
		public Dictionary<string, object> Root
		{
			get
			{
				return this.root;
			}
		}


		/// <summary>
		/// Gets the paid coins.
		/// </summary>
		/// <value>The paid coins.</value>
		public int PaidCoins
		{
			get
			{
				return int.Parse(root.GetString("paid_coin"));
			}
		}
			
		/// <summary>
		/// Gets the free coins.
		/// </summary>
		/// <value>The free coins.</value>
		public int FreeCoins
		{
			get
			{
				return int.Parse(root.GetString("free_coin"));
			}
		}
	}


	/// <summary>
	/// Represents the restore stamina result.
	/// </summary>
	public sealed class RestoreStaminaResult
	{
		private readonly Dictionary<string, object> root;

		/// <summary>
		/// Initializes a new instance of the <see cref="ObservableApis.RestoreStaminaResult"/> class.
		/// </summary>
		/// <param name="root">Root.</param>
		public RestoreStaminaResult(Dictionary<string, object> root)
		{
			this.root = root;
		}


		/// <summary>
		/// Gets the root.
		/// </summary>
		/// <value>The root.</value>
		public Dictionary<string, object> Root
		{
			get
			{
				return this.root;
			}
		}


		/// <summary>
		/// Gets the paid coins.
		/// </summary>
		/// <value>The paid coins.</value>
		public int PaidCoins
		{
			get
			{
				return int.Parse(root.GetString("paid_coin"));
			}
		}
			
		/// <summary>
		/// Gets the free coins.
		/// </summary>
		/// <value>The free coins.</value>
		public int FreeCoins
		{
			get
			{
				return int.Parse(root.GetString("free_coin"));
			}
		}

	}



	/// <summary>
	/// Represents the buy item result.
	/// </summary>
	public sealed class BuyItemResult
	{

		/// <summary>
		/// Represents the add item node.
		/// </summary>
		public sealed class AddItemNode
		{
			private readonly Dictionary<string, object> root;

			/// <summary>
			/// Initializes a new instance of the <see cref="ObservableApis.BuyItemResult.AddItemNode"/> class.
			/// </summary>
			/// <param name="root">Root.</param>
			public AddItemNode(Dictionary<string, object> root)
			{
				this.root = root;
			}

			/// <summary>
			/// Gets the root.
			/// </summary>
			/// <value>The root.</value>
			public Dictionary<string, object> Root
			{
				get
				{
					return this.root;
				}
			}
			
			/// <summary>
			/// Gets the parts key.
			/// </summary>
			/// <value>The parts key.</value>
			public string PartsKey
			{
				get
				{
					return root.GetString("item_id");
				}
			}
			
			/// <summary>
			/// Gets the count.
			/// </summary>
			/// <value>The count.</value>
			public int Count
			{
				get
				{
					// GetInt gives a nullable int. If it has no value, .Value throws
					// InvalidOperationException, so a node without "volume" fails here.
					return root.GetInt("volume").Value;
				}
			}
			
		}

		private readonly Dictionary<string, object> root;
		
		/// <summary>
		/// Initializes a new instance of the <see cref="ObservableApis.BuyItemResult"/> class.
		/// </summary>
		/// <param name="root">Root.</param>
		public BuyItemResult(Dictionary<string, object> root)
		{
			this.root = root;
		}
		
		/// <summary>
		/// Gets the root.
		/// </summary>
		/// <value>The root.</value>
		public Dictionary<string, object> Root
		{
			get
			{
				return this.root;
			}
		}
		
		/// <summary>
		/// Adds the item.
		/// </summary>
		public IEnumerable<AddItemNode> AddItem()
		{
			// The list is read lazily, once per enumeration, and each pass creates new nodes. The
			// foreach casts every element to a dictionary, so a non-object element throws
			// InvalidCastException only once enumeration reaches it.
			foreach (Dictionary<string, object> dict in root.GetList("add_item"))
			{
				yield return new AddItemNode(dict);
			}
		}
		
		/// <summary>
		/// Coins this instance.
		/// </summary>
		public CoinsNode Coins()
		{
			// A response without "coins" gets an empty dictionary instead of null, so callers can
			// always read the node's properties.
			return new CoinsNode(root.GetDictionary("coins") ?? new Dictionary<string, object>());
		}
	}

	/// <summary>
	/// Fetch achievements result.
	/// </summary>
	public sealed class FetchAchievementsResult
	{
		/// <summary>
		/// Represents the item.
		/// </summary>
		public sealed class Item
		{
			private readonly Dictionary<string, object> root;

			/// <summary>
			/// Initializes a new instance of the <see cref="ObservableApis.FetchAchievementsResult.Item"/> class.
			/// </summary>
			/// <param name="root">Root.</param>
			public Item(Dictionary<string, object> root)
			{
				this.root = root;
			}
			
			/// <summary>
			/// Gets the root.
			/// </summary>
			/// <value>The root.</value>
			public Dictionary<string, object> Root
			{
				get
				{
					return this.root;
				}
			}
			
			/// <summary>
			/// Gets the identifier.
			/// </summary>
			/// <value>The identifier.</value>
			public int Id
			{
				get
				{
					// Like the other numeric fields, this goes through ToString so both numbers
					// and numeric strings are accepted. A missing key throws KeyNotFoundException.
					return int.Parse(root["id"].ToString());
				}
			}
			
			/// <summary>
			/// Gets the type.
			/// </summary>
			/// <value>The type.</value>
			public int Type
			{
				get
				{
					return int.Parse(root["type"].ToString());
				}
			}
			
			/// <summary>
			/// Gets the name.
			/// </summary>
			/// <value>The name.</value>
			public string Name
			{
				get
				{
					return root.GetString("name");
				}
			}
			
			/// <summary>
			/// Gets the current progress.
			/// </summary>
			/// <value>The current progress.</value>
			public int CurrentProgress
			{
				get
				{
					return int.Parse(root["progress"].ToString());
				}
			}
			
			/// <summary>
			/// Gets the max progress.
			/// </summary>
			/// <value>The max progress.</value>
			public int MaxProgress
			{
				get
				{
					return int.Parse(root["num"].ToString());
				}
			}
			
			/// <summary>
			/// Gets the status.
			/// </summary>
			/// <value>The status.</value>
			public int Status
			{
				get
				{
					return int.Parse(root["status"].ToString());
				}
			}
			
			/// <summary>
			/// Gets the name of the reward.
			/// </summary>
			/// <value>The name of the reward.</value>
			public string RewardName
			{
				get
				{
					return root.GetString("reward");
				}
			}
			
			/// <summary>
			/// Gets the reward count.
			/// </summary>
			/// <value>The reward count.</value>
			public int RewardCount
			{
				get
				{
					return int.Parse(root["reward_num"].ToString());
				}
			}
			
			/// <summary>
			/// Gets the order.
			/// </summary>
			/// <value>The order.</value>
			public int Order
			{
				get
				{
					return int.Parse(root["order"].ToString());
				}
			}

		}

		private readonly Dictionary<string, object> root;
		
		/// <summary>
		/// Initializes a new instance of the <see cref="ObservableApis.FetchAchievementsResult"/> class.
		/// </summary>
		/// <param name="root">Root.</param>
		public FetchAchievementsResult(Dictionary<string, object> root)
		{
			this.root = root;
		}
		
		/// <summary>
		/// Gets the root.
		/// </summary>
		/// <value>The root.</value>
		public Dictionary<string, object> Root
		{
			get
			{
				return this.root;
			}
		}
		
		/// <summary>
		/// Items the count.
		/// </summary>
		/// <returns>The count.</returns>
		public int ItemCount()
		{
			// The list is looked up on every call. GetItem accepts indices from 0 to ItemCount() -
			// 1.
			return root.GetList("achievements").Count;
		}
		
		/// <summary>
		/// Gets the item.
		/// </summary>
		/// <returns>The item.</returns>
		/// <param name="index">Index.</param>
		public Item GetItem(int index)
		{
			// An out-of-range index throws instead of returning null. An element that is not an
			// object throws InvalidCastException.
			return new Item((Dictionary<string, object>)(root.GetList("achievements")[index]));
		}
	}
	
	/// <summary>
	/// Coins node.
	/// </summary>
	public sealed class CoinsNode
	{
		private readonly Dictionary<string, object> root;

		/// <summary>
		/// Initializes a new instance of the <see cref="ObservableApis.CoinsNode"/> class.
		/// </summary>
		/// <param name="root">Root.</param>
		public CoinsNode(Dictionary<string, object> root)
		{
			this.root = root;
		}
		
		/// <summary>
		/// Gets the root.
		/// </summary>
		/// <value>The root.</value>
		public Dictionary<string, object> Root
		{
			get
			{
				return this.root;
			}
		}
		
		/// <summary>
		/// Gets the paid coins.
		/// </summary>
		/// <value>The paid coins.</value>
		public int? PaidCoins
		{
			get
			{
				// A null here becomes a null result instead of an exception. This lets "field
				// absent" be told apart from a real 0. A present but non-numeric value still
				// throws.
				string paidCoins = root.GetString("paid_coin");
				return paidCoins != null ? int.Parse(paidCoins) : (int?)null;
			}
		}
		
		/// <summary>
		/// Gets the free coins.
		/// </summary>
		/// <value>The free coins.</value>
		public int? FreeCoins
		{
			get
			{
				string freeCoins = root.GetString("free_coin");
				return freeCoins != null ? int.Parse(freeCoins) : (int?)null;
			}
		}
		
	}

	/// <summary>
	/// Status the specified accessTokenContainer, platform, version and deviceId.
	/// </summary>
	/// <param name="accessTokenContainer">Access token container.</param>
	/// <param name="platform">Platform.</param>
	/// <param name="version">Version.</param>
	/// <param name="deviceId">Device identifier.</param>
	public static IObservable<StatusResult> Status(
		IAccessTokenContainer accessTokenContainer,
		string platform,
		float version,
		string deviceId
	)
	{
		var observable =
			RequestWithoutAccessToken(
				"/services/check",
				new Dictionary<string, string>()
				{
					{ "os", platform },
					{ "version", version.ToString(System.Globalization.CultureInfo.InvariantCulture) },
					{ "device_id", deviceId },
				},
				accessTokenContainer);
		return observable.Select((root) =>
		{
			return new StatusResult(root);
		});
	}

	/// <summary>
	/// Adds the coins.
	/// </summary>
	/// <param name="accessTokenContainer">Access token container.</param>
	/// <param name="paidCoins">Paid coins.</param>
	/// <param name="freeCoins">Free coins.</param>
	public static IObservable<AddCoinsResult> AddCoins(
		IAccessTokenContainer accessTokenContainer,
		int paidCoins,
		int freeCoins
	)
	{
		var observable =
			RequestWithAccessToken(
				"/items/dia",
				new Dictionary<string, string>()
				{
					{ "dia_count", paidCoins.ToString() },
					{ "free_dia_count", freeCoins.ToString() },
				},
				accessTokenContainer);
		return observable.Select((root) =>
		{
			return new AddCoinsResult(root);
		});
	}

	/// <summary>
	/// Fetches the coins.
	/// </summary>
	/// <param name="accessTokenContainer">Access token container.</param>
	/// <param name="platform">Platform.</param>
	public static IObservable<FetchCoinsResult> FetchCoins(
		IAccessTokenContainer accessTokenContainer,
		string platform
	)
	{
		var observable =
			RequestWithAccessToken(
				"/users/get_coin",
				new Dictionary<string, string>()
				{
					{ "platform", platform },
				},
				accessTokenContainer);
		return observable.Select((root) =>
		{
			return new FetchCoinsResult(root);
		});
	}

	/// <summary>
	/// Fetchs the gifts.
	/// </summary>
	/// <param name="accessTokenContainer">Access token container.</param>
	public static IObservable<Dictionary<string, object>> FetchAllGifts(
		IAccessTokenContainer accessTokenContainer
	)
	{
		// This must be a new, writable dictionary even when there are no parameters, because
		// RequestWithAccessToken adds the token to it. Passing null would throw.
		var observable =
			RequestWithAccessToken(
				"/boxes/all",
				new Dictionary<string, string>()
				{},
				accessTokenContainer);
		return observable;
	}

	/// <summary>
	/// Consumes the coins.
	/// </summary>
	/// <param name="accessTokenContainer">Access token container.</param>
	/// <param name="candies">Candies.</param>
	/// <param name="reason">Reason.</param>
	public static IObservable<ConsumeCoinsResult> ConsumeCoins(
		IAccessTokenContainer accessTokenContainer,
		int candies,
		string reason
	)
	{
		var observable =
			RequestWithAccessToken(
				"/items/use_dia",
				new Dictionary<string, string>()
				{
					{ "use_count", candies.ToString() },
					{ "reason", reason },
				},
				accessTokenContainer);
		return observable.Select((root) =>
		{
			return new ConsumeCoinsResult(root);
		});
	}

	/// <summary>
	/// Restores the stamina.
	/// </summary>
	/// <param name="accessTokenContainer">Access token container.</param>
	/// <param name="coinsToConsume">Coins to consume.</param>
	public static IObservable<RestoreStaminaResult> RestoreStamina(
		IAccessTokenContainer accessTokenContainer,
		int coinsToConsume
	)
	{
		var observable =
			RequestWithAccessToken(
				"/items/stamina",
				new Dictionary<string, string>()
				{
					{ "use_dia", coinsToConsume.ToString() },
				},
				accessTokenContainer);
		return observable.Select((root) =>
		{
			return new RestoreStaminaResult(root);
		});
	}

	/// <summary>
	/// Buys the item.
	/// </summary>
	/// <param name="accessTokenContainer">Access token container.</param>
	/// <param name="itemId">Item identifier.</param>
	public static IObservable<BuyItemResult> BuyItem(
		IAccessTokenContainer accessTokenContainer,
		int itemId
	)
	{
		var observable =
			RequestWithAccessToken(
				"/items/buy",
				new Dictionary<string, string>()
				{
					{ "item_id", itemId.ToString() },
				},
				accessTokenContainer);
		return observable.Select((root) =>
		{
			return new BuyItemResult(root);
		});
	}

	/// <summary>
	/// Buys the stage slot.
	/// </summary>
	/// <param name="accessTokenContainer">Access token container.</param>
	public static IObservable<CoinsNode> BuyStageSlot(
		IAccessTokenContainer accessTokenContainer
	)
	{
		// This empty dictionary receives the access token inside RequestWithAccessToken, so it
		// cannot be shared or null.
		return
			RequestWithAccessToken(
				"/items/stagebox",
				new Dictionary<string, string>()
				{
				},
				accessTokenContainer).Select((root) =>
				{
					return new CoinsNode(root);
				});
	}

	/// <summary>
	/// Updates the pickup.
	/// </summary>
	/// <param name="accessTokenContainer">Access token container.</param>
	/// <param name="stageId">Stage identifier.</param>
	public static IObservable<Dictionary<string, object>> PickupStage(
		IAccessTokenContainer accessTokenContainer,
		string stageId
	)
	{
		return
			RequestWithAccessToken(
				"/games/set_pickup",
				new Dictionary<string, string>()
				{
					{ "stage_id", stageId },
				},
				accessTokenContainer);
	}

	/// <summary>
	/// Fetches the achievements.
	/// </summary>
	/// <param name="accessTokenContainer">Access token container.</param>
	public static IObservable<FetchAchievementsResult> FetchAchievements(
		IAccessTokenContainer accessTokenContainer
	)
	{
		return
			RequestWithAccessToken(
				"/achievements/get",
				new Dictionary<string, string>(),
				accessTokenContainer).Select((root) =>
				{
					return new FetchAchievementsResult(root);
				});
	}
	

	/// <summary>
	/// Updates the achievement.
	/// </summary>
	/// <param name="accessTokenContainer">Access token container.</param>
	/// <param name="achievementType">Achievement type.</param>
	/// <param name="value">Value.</param>
	public static IObservable<Dictionary<string, object>> UpdateAchievement(
		IAccessTokenContainer accessTokenContainer,
		int achievementType,
		int value
		)
	{
		return
			RequestWithAccessToken(
				"/achievements/progress",
				new Dictionary<string, string>()
				{
					{ "achievement_type", achievementType.ToString() },
					{ "num", value.ToString() },
				},
				accessTokenContainer);
	}


	/// <summary>
	/// Completes the achievement.
	/// </summary>
	/// <param name="accessTokenContainer">Access token container.</param>
	/// <param name="achievementId">Achievement identifier.</param>
	public static IObservable<Dictionary<string, object>> CompleteAchievement(
		IAccessTokenContainer accessTokenContainer,
		int achievementId
		)
	{
		return
			RequestWithAccessToken(
				"/achievements/get_item",
				new Dictionary<string, string>()
				{
					{ "achievement_id", achievementId.ToString()},
				},
				accessTokenContainer);
	}

	/// <summary>
	/// Banners the specified accessTokenContainer.
	/// </summary>
	/// <param name="accessTokenContainer">Access token container.</param>
	public static IObservable<Dictionary<string, object>> Banners(
		IAccessTokenContainer accessTokenContainer
	)
	{
		return RequestWithoutAccessToken(
			"/banners/all",
			new Dictionary<string, string>(),
			accessTokenContainer);
	}

	/// <summary>
	/// Uploads the world: its stages go as the JSON that /games/detail gives back in "games", and a world that
	/// has an id (uploaded before) is replaced.
	/// </summary>
	/// <param name="accessTokenContainer">Access token container.</param>
	/// <param name="world">World.</param>
	public static IObservable<Dictionary<string, object>> UploadWorld(
		IAccessTokenContainer accessTokenContainer,
		WorldData world
	)
	{
		return
			RequestWithAccessToken(
				"/games/upload",
				new Dictionary<string, string>()
				{
					{ "game_id", world.id },
					{ "name", world.name },
					{ "games", JsonMapper.ToJson(world) },
				},
				accessTokenContainer);
	}

	/// <summary>
	/// Requests the with access token.
	/// </summary>
	/// <returns>The with access token.</returns>
	/// <param name="path">Path.</param>
	/// <param name="data">Data.</param>
	/// <param name="accessTokenContainer">Access token container.</param>
	public static IObservable<Dictionary<string, object>> RequestWithAccessToken(
		string path,
		Dictionary<string, string> data,
		IAccessTokenContainer accessTokenContainer
	)
	{
		// This adds to the caller's dictionary rather than a copy, and it runs when the method is
		// called, not when the observable is subscribed. Passing a dictionary that already has
		// "access_token", or reusing one from an earlier call, makes Add throw ArgumentException.
		data.Add("access_token", accessTokenContainer.AccessToken);
		var observable =
			new ObservableApiRequest(path, data)
				.Select((www) =>
				{
					return MiniJsonUtils.ParseToDictionary(www.text);
				});
		return observable
			.Do((root) =>
			{
				// Every response replaces the stored token with its own "access_token" value,
				// whatever that value is. Do runs before subscribers get the result, so their
				// handlers already see the new token. A later request reads the token only when it
				// is built, so requests sharing one container should be issued in order.
				accessTokenContainer.AccessToken = root.GetString("access_token");
			});
	}

	/// <summary>
	/// Requests the without access token.
	/// </summary>
	/// <returns>The without access token.</returns>
	/// <param name="path">Path.</param>
	/// <param name="data">Data.</param>
	/// <param name="accessTokenContainer">Access token container.</param>
	public static IObservable<Dictionary<string, object>> RequestWithoutAccessToken(
		string path,
		Dictionary<string, string> data,
		IAccessTokenContainer accessTokenContainer
	)
	{
		// The container is neither read nor written here. No token is sent, and the stored token
		// stays unchanged.
		return
			new ObservableApiRequest(path, data)
				.Select((www) =>
				{
					return MiniJsonUtils.ParseToDictionary(www.text);
				});
	}

	#endregion// Public

}
