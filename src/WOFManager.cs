/*
 * Tracks a spin counter for a prize wheel, persists it, and refills it one spin per
 * SPINS_UPDATE_TIME until it reaches MAX_SPINS. Global events drive all changes: using a spin
 * draws a weighted random prize, while purchases, gifts and extra-spin prizes raise the count.
 * UpdateSpinsCount is the single path for count changes; it persists the count, broadcasts
 * SPINS_UPDATED and schedules AwardSpins. The refill deadline lives in persisted storage, so
 * AwardSpins can catch up on time passed while the app was closed or paused.
 */
using UnityEngine;
using System.Collections.Generic;

public class WOFManager : MonoBehaviour
{
	private int spinsCount;

	/// <summary>
	/// Each prize appears once per point of its Probability, so a uniform index gives weighted
	/// odds: weights 3 and 1 give four entries and a 3/4 chance for the first. A prize with zero
	/// Probability is never added.
	/// </summary>
	private List<SystemPrize> prizes;

	private void Awake()
	{
		prizes = new List<SystemPrize>();
		for(int i=0; i<GameProperties.WOF_PRIZES.Count; i++)
		{
			SystemPrize prize = GameProperties.WOF_PRIZES[i];
			for(int p=0; p<prize.Probability; p++)
			{
				prizes.Add(prize);
			}
		}

		GlobalEventManager.AddListener(GlobalEvent.USE_SPIN, UseSpin);
		GlobalEventManager.AddListener<PrizesEnum>(GlobalEvent.COLLECT_SPIN_PRIZE, CollectPrize);
		GlobalEventManager.AddListener(GlobalEvent.SPINS_PURCHASED, SpinsPurchased);
		GlobalEventManager.AddListener<string, string>(GlobalEvent.SOCIAL_SPIN_GIFT, SocialSpinGifted);

		spinsCount = SPersistanceManager.Instance.GetPersistedIntValue(PersistanceConstants.SPINS_NUMBER_KEY, GameProperties.MAX_SPINS);
		// Awards any refills whose deadlines passed since the count was last saved.
		AwardSpins();
	}

	private void UseSpin()
	{
		// At zero, no spin is taken and NEED_SPINS is raised instead.
		if(spinsCount==0)
		{
			GlobalEventManager.Broadcast(GlobalEvent.NEED_SPINS);
		}
		else
		{
			GlobalEventManager.Broadcast(GlobalEvent.SPIN_PHYSICALLY_TAKEN);
			UpdateSpinsCount(spinsCount-1);
			CalculateSpinPrize();
		}
	}

	private void CalculateSpinPrize()
	{
		Random.seed = (int)System.DateTime.Now.Ticks;
		int index = Random.Range(0, prizes.Count);
		GlobalEventManager.Broadcast<SystemPrize>(GlobalEvent.SEND_SPIN_PRIZE, prizes[index]);
	}

	private void SpinsPurchased()
	{
		UpdateSpinsCount(GameProperties.MAX_SPINS);
	}

	private void SocialSpinGifted(string requestId, string fromId)
	{
		UpdateSpinsCount(spinsCount+1);
	}

	private void CollectPrize(PrizesEnum prize)
	{
		if(prize == PrizesEnum.EXTRA_SPIN)
		{
			UpdateSpinsCount(spinsCount + 1);
		}
	}

	private void UpdateSpinsCount(int count)
	{
		// Cancels any pending refill so only one AwardSpins is ever scheduled.
		CancelInvoke("AwardSpins");

		if(count>=GameProperties.MAX_SPINS)
		{
			SPersistanceManager.Instance.DeleteKey(PersistanceConstants.SPINS_TIMER);
			spinsCount = GameProperties.MAX_SPINS;
		}
		else
		{
			// The refill timer starts only when the count drops from full; a drop that is already
			// below full keeps the existing deadline.
			if(spinsCount == GameProperties.MAX_SPINS && count < spinsCount)
			{
				System.DateTime date = System.DateTime.Now.AddSeconds(GameProperties.SPINS_UPDATE_TIME);
				SPersistanceManager.Instance.Persist(PersistanceConstants.SPINS_TIMER, date.ToString(System.Globalization.CultureInfo.InvariantCulture));
			}

			spinsCount = System.Math.Max(count, 0);
		}
		System.DateTime? awardTime = GetNextAwardTime();
		SPersistanceManager.Instance.Persist(PersistanceConstants.SPINS_NUMBER_KEY, spinsCount);
		GlobalEventManager.Broadcast<int, System.DateTime?>(GlobalEvent.SPINS_UPDATED, spinsCount, awardTime);

		if(awardTime != null)
		{
			System.TimeSpan remainingTime = awardTime.Value - System.DateTime.Now;
			// The extra 0.2 seconds ensures now is past the deadline when AwardSpins runs, so its
			// loop awards at least one spin.
			Invoke("AwardSpins", (float)remainingTime.TotalSeconds+0.2f);
		}
	}

	private void AwardSpins()
	{
		int award = 0;
		string dateString = SPersistanceManager.Instance.GetPersistedStringValue(PersistanceConstants.SPINS_TIMER, string.Empty);
		if(!string.IsNullOrEmpty(dateString))
		{
			System.DateTime now = System.DateTime.Now;
			System.DateTime awardTime = System.DateTime.Parse(dateString, System.Globalization.CultureInfo.InvariantCulture);
			// Counts every elapsed interval. With a deadline T, an interval of 60 and now at
			// T+100, the loop gives an award of 2, and T+120 becomes the next deadline. Any excess
			// over MAX_SPINS is clamped in UpdateSpinsCount.
			while(now >= awardTime)
			{
				award++;
				awardTime = awardTime.AddSeconds(GameProperties.SPINS_UPDATE_TIME);
			}

			if(award>0)
			{
				SPersistanceManager.Instance.Persist(PersistanceConstants.SPINS_TIMER, awardTime.ToString(System.Globalization.CultureInfo.InvariantCulture));
			}
		}

		UpdateSpinsCount(spinsCount + award);
	}

	private System.DateTime? GetNextAwardTime()
	{
		if(spinsCount>=GameProperties.MAX_SPINS)
		{
			return null;
		}

		string dateString = SPersistanceManager.Instance.GetPersistedStringValue(PersistanceConstants.SPINS_TIMER, string.Empty);
		if(string.IsNullOrEmpty(dateString))
		{
			return null;
		}

		return System.DateTime.Parse(dateString, System.Globalization.CultureInfo.InvariantCulture);
	}

	private void OnApplicationPause(bool paused)
	{
		if(paused)
		{
			CancelInvoke("AwardSpins");

			// The number of refills still needed after the next one. For example, with MAX_SPINS
			// 5, spinsCount 2, an interval of 60 and 30 seconds left, mising is 2 and the reminder
			// fires in 150 seconds. When the count is full, mising is -1 and no reminder is set.
			int mising = GameProperties.MAX_SPINS - spinsCount - 1;
			if(mising >= 0)
			{
				System.DateTime? date = GetNextAwardTime();
				if(date != null)
				{
					System.TimeSpan remainingTime = date.Value - System.DateTime.Now;
					int totalTime = mising*GameProperties.SPINS_UPDATE_TIME + (int)remainingTime.TotalSeconds;
					SNotificationManager.SetNotification(GameProperties.SPINS_FULL_TITLE, GameProperties.SPINS_FULL_REMINDER, totalTime);
				}
			}
		}
		else
		{
			// On resume, the count is reloaded from storage and refills are caught up.
			spinsCount = SPersistanceManager.Instance.GetPersistedIntValue(PersistanceConstants.SPINS_NUMBER_KEY, GameProperties.MAX_SPINS);
			AwardSpins();
		}
	}

	private void OnDestroy()
	{
		GlobalEventManager.RemoveListener(GlobalEvent.USE_SPIN, UseSpin);
		GlobalEventManager.RemoveListener<PrizesEnum>(GlobalEvent.COLLECT_SPIN_PRIZE, CollectPrize);
		GlobalEventManager.RemoveListener(GlobalEvent.SPINS_PURCHASED, SpinsPurchased);
		GlobalEventManager.RemoveListener<string, string>(GlobalEvent.SOCIAL_SPIN_GIFT, SocialSpinGifted);
	}
}
