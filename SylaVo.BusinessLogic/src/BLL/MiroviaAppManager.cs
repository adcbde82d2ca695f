/*
 * Holds one app's working state, meaning its app record, chosen translation and chosen passages,
 * on top of MiroviaRepository.AppSystemRepo. Each of these is fetched lazily and kept in a field.
 * Writing SelectedPassages stores a new pick in the repository and clears the cached list, so the
 * next read parses the stored pick again. LoadPassageTexts reads SelectedPassages and
 * SelectedTranslation, builds each passage's text with scaled progress, and publishes the result
 * through PassageTexts. The remaining methods forward to the repository, and app-scoped calls
 * default to RunningApp.
 */
using SylaVo.BusinessLogic.BusinessObjects;
using SylaVo.DataAccess;
using SylaVo.DataAccess.Models.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace SylaVo.BusinessLogic.BLL
{
    /// <summary>
    /// Per-app state over MiroviaRepository.AppSystemRepo. The app record, selected translation and
    /// passage pick are each loaded on first read and cached in fields.
    /// </summary>
    public abstract class MiroviaAppManager
    {
        /// <summary>
        /// Used only when RunningApp has to create the app record because none exists yet for
        /// AppName.
        /// </summary>
        private readonly String package;
        private AppEntity runningApp;
        private TranslationEntity selectedTranslation;
        private IReadOnlyCollection<Passage> selectedPassages;
        private CancellationTokenSource passageCts;

        /// <summary>
        /// Written only by LoadPassageTexts, after every passage finishes. A cancelled load leaves
        /// the previous text in place.
        /// </summary>
        public String PassageTexts { get; private set; } = String.Empty;

        /// <summary>
        /// The key used to look up, or create, this app's record in the repository.
        /// </summary>
        public abstract String AppName { get; }

        protected MiroviaAppManager(String package)
        {
            this.package = package;
        }

        public AppEntity RunningApp
        {
            get
            {
                if (this.runningApp == null)
                {
                    // Looks the app up by name and creates it with the stored package on a miss.
                    // After that, the cached entity is used for every app-scoped call.
                    this.runningApp = MiroviaRepository.AppSystemRepo.GetApp(this.AppName)
                        ?? MiroviaRepository.AppSystemRepo.AddApp(this.AppName, this.package);
                }
                return this.runningApp;
            }
        }

        public TranslationEntity SelectedTranslation
        {
            get
            {
                if (this.selectedTranslation == null)
                {
                    // Falls back to the repository's last translation while none has been set.
                    this.selectedTranslation = MiroviaRepository.AppSystemRepo.GetLastTranslation();
                }
                return this.selectedTranslation;
            }
            set
            {
                // Reloads the entity by Id so the cache holds the repository's copy and not the
                // caller's object. Assigning null makes the next read fall back to
                // GetLastTranslation again.
                this.selectedTranslation = value != null
                    ? MiroviaRepository.AppSystemRepo.GetTranslation(value.Id)
                    : null;
            }
        }

        public virtual IReadOnlyCollection<Passage> SelectedPassages
        {
            get
            {
                if (this.selectedPassages == null)
                {
                    // Without a translation the selection is an empty list. Otherwise the app's
                    // last stored pick is parsed.
                    if (this.SelectedTranslation != null)
                    {
                        this.selectedPassages = Passage.ParsePassageId(MiroviaRepository.AppSystemRepo.GetLastPassagePick(this.RunningApp)?.PassageId).ToList();
                        // With no stored pick, ParsePassageId(null) yields nothing. The default is
                        // then a single passage at Genesis 1:1, from Passage(false).
                        if ((this.selectedPassages?.Count() ?? 0) == 0)
                        {
                            this.selectedPassages = new List<Passage>() { new Passage(false) };
                        }
                    }
                    else
                    {
                        this.selectedPassages = new List<Passage>();
                    }
                }
                return this.selectedPassages;
            }
            set
            {
                if (value != null)
                {
                    // Touching ranges are merged before saving. An empty collection merges to an
                    // empty list, and ValidatePassagePick then throws InvalidOperationException.
                    this.AddPassagePick(Passage.SortAndMerge(value));
                }
                // Clears the cache so the next read returns the pick just stored, parsed back from
                // the repository.
                this.selectedPassages = null;
            }
        }

        public CancellationTokenSource PassageCts
        {
            get
            {
                return this.passageCts;
            }
            set
            {
                // Cancels the previous source before replacing it, so assigning a new source stops
                // any load still running on the old token.
                this.passageCts?.Cancel();
                this.passageCts = value;
            }
        }

        public string Passages { get { return Passage.GetRefText(this.SelectedPassages, this.SelectedTranslation); } }

        public void LoadPassageTexts(Action<int> updateProgress, CancellationToken token)
        {
            updateProgress(0);
            var passages = this.SelectedPassages;
            var trans = this.SelectedTranslation;
            int numPassages = passages.Count;
            var passageTexts = new List<String>(numPassages);

            for (int p = 0; p < numPassages; ++p)
            {
                token.ThrowIfCancellationRequested();
                // Each passage gets an equal share of the progress range. With 2 passages, passage
                // 1 starts at 50 and its sub-progress of 50 maps to 50 + 50/2 = 75. Integer
                // division rounds down.
                int basePct = 100 * p / numPassages;
                var passage = passages.ElementAt(p);
                passageTexts.Add(passage.GetText(trans, (subPct) => updateProgress(basePct + subPct / numPassages), token));
            }
            updateProgress(100);

            // Passages are joined with newlines in SelectedPassages order.
            this.PassageTexts = String.Join("\n", passageTexts);
        }

        // -------------------------------------------------------------------------
        // Translation

        public IReadOnlyCollection<TranslationEntity> GetTranslations()
        {
            return MiroviaRepository.AppSystemRepo.GetTranslations();
        }

        public TranslationEntity GetTranslation(int translationId)
        {
            return MiroviaRepository.AppSystemRepo.GetTranslation(translationId);
        }

        public TranslationEntity GetLastTranslation()
        {
            return MiroviaRepository.AppSystemRepo.GetLastTranslation();
        }

        // -------------------------------------------------------------------------
        // App

        public IReadOnlyCollection<AppEntity> GetApps()
        {
            return MiroviaRepository.AppSystemRepo.GetApps();
        }

        public AppEntity GetApp(string name)
        {
            return MiroviaRepository.AppSystemRepo.GetApp(name);
        }

        public void RemoveApp(AppEntity appEntity)
        {
            MiroviaRepository.AppSystemRepo.RemoveApp(appEntity);
        }

        public void AddPassagePick(IEnumerable<Passage> passages, AppEntity appEntity = null)
        {
            // Throws InvalidOperationException for a null or empty pick before anything is stored.
            this.ValidatePassagePick(passages);
            // Both the hash and the id are computed from the same sequence. The id uses the
            // "begin-end;..." form that ParsePassageId reads back.
            int hash = Passage.GetHashCode(passages);
            string passageId = Passage.GetPassageId(passages);
            MiroviaRepository.AppSystemRepo.AddPassagePick(hash, passageId, appEntity ?? this.RunningApp);
        }

        public IReadOnlyCollection<PassagePickEntity> GetRecentPassagePicks()
        {
            return MiroviaRepository.AppSystemRepo.GetRecentPassagePicks(this.RunningApp);
        }

        public PassagePickEntity GetLastPassagePick()
        {
            return MiroviaRepository.AppSystemRepo.GetLastPassagePick(this.RunningApp);
        }

        private void ValidatePassagePick(IEnumerable<Passage> passages)
        {
            if (passages == null || passages.Count() == 0)
            {
                throw new System.InvalidOperationException("Invalid picked passages");
            }
        }
    }
}
