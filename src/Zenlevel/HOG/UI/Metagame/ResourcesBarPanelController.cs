/*
 * Builds and manages a bar of currency displays. In Awake it creates one ResourcesBarComponent per
 * wallet in the item database except hard currency, with energy moved to the front. Each bar is
 * named and registered under a fixed prefix. Visibility is recomputed on enable, after each scene
 * load and on every dialog open or close. The panel also forwards purchase-currency restriction
 * changes to the bars. On each tick of a configured timer it shows a countdown unless energy
 * already meets the timer cap.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Zenlevel.Loca;
using Zenlevel.HOG.Inventory;
using Zenlevel.HOG.Inventory.Items;
using Zenlevel.HOG.Profile;
using Zenlevel.HOG.RestrictionSystem;
using Zenlevel.HOG.TutorialSystem;
using Zenlevel.HOG.Timer;
using Zenlevel.HOG.Scenes;
using Zenlevel.HOG.EnergySystem;

namespace Zenlevel.HOG.UI.Metagame
{
   using Zenlevel.HOG.Model;
   using Zenlevel.HOG.UI;
   using Zenlevel.HOG.UI.Metagame;
   using Zenlevel.HOG.Timer;
   using Zenlevel.HOG.Messaging;
   using Zenlevel.HOG.EnergySystem;
   using Zenlevel.HOG.RestrictionSystem;
   using Zenlevel.HOG.Inventory;
   using Zenlevel.HOG.TutorialSystem;
   using Zenlevel.HOG.Scenes;
   using System;

   public class ResourcesBarPanelController : APanelScreenController
   {
      /// <summary>
      /// Bar GameObjects and their UI registry ids are this prefix plus the wallet's ItemName.
      /// </summary>
      public static string RESOURCES_BAR_UI_ELEMENT_PREFIX = "resources_bar_";

      [SerializeField] private RectTransform resourcesBarsContainer;
      [SerializeField] private ResourcesBarComponent resourcesBarPrefab;
      [SerializeField] private Text countdownText;
      /// <summary>
      /// The same id is used to fetch the running timer from TimerManager and the TimedItemPack
      /// item that supplies the duration.
      /// </summary>
      [SerializeField, ForeignKey(typeof(TimedItemPack))] private int timedItemPackId;

      /// <summary>
      /// Read from this GameObject in Awake; RefreshVisibility uses it both as visibility state and
      /// to apply visibility.
      /// </summary>
      private CanvasGroup canvasGroup;
      private List<ResourcesBarComponent> resourcesBars = new List<ResourcesBarComponent>();


      protected override void Awake()
      {

         base.Awake();

         canvasGroup = GetComponent<CanvasGroup>();

         var allWallets = ASingleton<ModelManager>.Instance.ItemDatabase.GetAllItemsOfType<Wallet>(ItemType.Wallet);
         //to make sure Energy is the first element in the list, useful while listing the resources. It can be improved, but the database shouldn't be changed
         Wallet temp = null;
         // Energy is swapped with whatever sits at index 0, so [A, B, Energy] becomes [Energy, B,
         // A]; the rest of the order is not preserved.
         for (int i = 0; i < allWallets.Count; i++)
         {
            if (allWallets[i].CurrencyType == CurrencyType.Energy)
            {
               temp = allWallets[0];
               allWallets[0] = allWallets[i];
               allWallets[i] = temp;
               break;
            }
         }
         for (int i = 0; i < allWallets.Count; i++)
         {
            if (allWallets[i].CurrencyType == CurrencyType.HardCurrency)
            {
               continue; // hard currency is not displayed in this panel
            }
            var wallet = allWallets[i];

            var resourcesBar = Instantiate(resourcesBarPrefab);
            resourcesBar.name = RESOURCES_BAR_UI_ELEMENT_PREFIX + wallet.ItemName;
            // Passing false keeps the prefab's local layout inside the container.
            resourcesBar.transform.SetParent(resourcesBarsContainer, false);

            // SetData must come first, because Show and the listener setup read the wallet it
            // assigns.
            resourcesBar.SetData(wallet);
            resourcesBar.Show();

            var uiRegistry = resourcesBar.gameObject.GetComponent<UIRegistryComponent>();
            uiRegistry.ElementId = resourcesBar.name;
            uiRegistry.Register();

            resourcesBar.AddListeners();
            resourcesBars.Add(resourcesBar);
         }
      }

      protected override void OnEnable()
      {
         base.OnEnable();
         
         RefreshVisibility();
      }

      public override void AddListeners()
      {
         base.AddListeners();

         for (int i = 0; i < resourcesBars.Count; ++i)
         {
            var resourcesBar = resourcesBars[i];
            resourcesBar.AddListeners();
         }

         Signals.Get<RestrictionChangedSignal>().AddListener(OnRestrictionChanges);
         Signals.Get<DialogOpenedSignal>().AddListener(OnDialogsChanged);
         Signals.Get<DialogClosedSignal>().AddListener(OnDialogsChanged);

         Signals.Get<SceneLoadFinishedSignal>().AddListener(OnSceneChanged);

         // RemoveListeners looks up the timer with the same id to detach this handler.
         Zenlevel.HOG.Timer.Timer energyTimer = ASingleton<TimerManager>.Instance.GetTimer(timedItemPackId);
         energyTimer.OnTick += HandleOnTick;
      }

      public override void RemoveListeners()
      {
         base.RemoveListeners();

         for (int i = 0; i < resourcesBars.Count; ++i)
         {
            var resourcesBar = resourcesBars[i];
            resourcesBar.RemoveListeners();
         }

         Signals.Get<RestrictionChangedSignal>().RemoveListener(OnRestrictionChanges);
         Signals.Get<DialogOpenedSignal>().RemoveListener(OnDialogsChanged);
         Signals.Get<DialogClosedSignal>().RemoveListener(OnDialogsChanged);

         Signals.Get<SceneLoadFinishedSignal>().RemoveListener(OnSceneChanged);

         Zenlevel.HOG.Timer.Timer energyTimer = ASingleton<TimerManager>.Instance.GetTimer(timedItemPackId);
         energyTimer.OnTick -= HandleOnTick;
      }

      private void OnSceneChanged(string sceneName)
      {
         RefreshVisibility();
      }

      private void OnDialogsChanged(IDialogScreenController dialog)
      {
         RefreshVisibility();
      }

      private void RefreshVisibility()
      {
         bool shouldBeShown = false;

         if (SceneManager.GetActiveScene().name.Equals("Metagame"))
         {
            shouldBeShown = true;
         }
         else
         {
            // Outside the Metagame scene, the panel shows only while the shop dialog is the
            // current dialog.
            shouldBeShown = ASingleton<UIManager>.Instance.CurrentDialog != null && ASingleton<UIManager>.Instance.CurrentDialog.ScreenId.Equals("ShopDialog");
         }

         // interactable doubles as the current visibility flag, so the group is only touched when
         // the state actually flips; an alpha of 0 hides it while it stays active.
         if (shouldBeShown != canvasGroup.interactable)
         {
            canvasGroup.interactable = shouldBeShown;
            canvasGroup.blocksRaycasts = shouldBeShown;
            canvasGroup.alpha = shouldBeShown ? 1 : 0;
         }
      }

      private void HandleOnTick(Zenlevel.HOG.Timer.Timer timer)
      {
         int timerCap = ASingleton<EnergyManager>.Instance.GetMaxEnergyForTimer();
         long currentEnergy = ASingleton<ModelManager>.Instance.Player.GetCurrency(CurrencyType.Energy);

         // With a cap of 20, an energy of 20 or above hides the countdown.
         if (timerCap - currentEnergy <= 0)
         {
            countdownText.gameObject.SetActive(false);
            return;
         }

         countdownText.gameObject.SetActive(true);

         TimedItemPack energyTimerItem = null;

         // If the pack is missing from the database, the countdown stays visible with its previous
         // text.
         if (!ASingleton<ModelManager>.Instance.ItemDatabase.TryGetItemById(timedItemPackId, out energyTimerItem))
         {
            return;
         }

         int duration = energyTimerItem.TimerDurationInSec;

         // For example, a 300 s duration with 1:10 passed leaves 3:50, shown as minutes "03" and
         // seconds "50". The Minutes component excludes whole hours.
         long totalInTicks = 1 * TimeSpan.TicksPerSecond * duration;

         TimeSpan remaining = new TimeSpan(totalInTicks);

         remaining = remaining - timer.TimePassed;

         countdownText.text = Localization.GetLocaText("ui.hud.more_in", new[] { new KeyValuePair<string, string>("%minutes%", remaining.Minutes.ToString("00")), 
                                                                         new KeyValuePair<string, string>("%seconds%", remaining.Seconds.ToString("00")) });
      }

      private void OnRestrictionChanges(RestrictableFeature feature, bool isRestricted)
      {
         // Only the currency-purchase restriction matters here; other features are ignored.
         if (feature == RestrictableFeature.PurchaseCurrencies)
         {
            for (int i = 0; i < resourcesBars.Count; ++i)
            {
               var resourceBar = resourcesBars[i];

               resourceBar.UpdateRestriction(isRestricted);
            }
         }
      }

      protected override void OnPropertiesSet()
      {
         base.OnPropertiesSet();

         // Amounts and restriction state are pulled directly here, so the bars are correct before
         // any change signal arrives.
         RefreshAmount();

         for (int i = 0; i < resourcesBars.Count; ++i)
         {
            var resource = resourcesBars[i];
            resource.UpdateRestriction(ASingleton<RestrictionManager>.Instance.IsFeatureRestricted(RestrictableFeature.PurchaseCurrencies));
         }
      }

      private void RefreshAmount()
      {
         for (int i = 0; i < resourcesBars.Count; ++i)
         {
            resourcesBars[i].RefreshAmount();
         }
      }
   }
}
