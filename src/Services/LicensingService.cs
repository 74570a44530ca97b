/*
 * Decides whether the product is licensed or in trial, and what the trial still allows.
 * InitializeTrial creates the trial record once, with the machine fingerprint and a fixed 14-day
 * window. GetStatus revalidates the installed key from the registry on every call, writes the
 * outcome back into the trial record, and derives read-only state from the date and the child and
 * invoice counts. Activate validates a new key, stores it and marks the record activated.
 * CanAddChildren, CanCreateInvoices and IsReadOnly each call GetStatus, so every check reads the
 * registry, verifies the signature and saves the trial record.
 */
using System;
using System.Text;
using DayCareRecordingPelviTor.Data;
using DayCareRecordingPelviTor.Models;

namespace DayCareRecordingPelviTor.Services
{
    public sealed class LicensingService
    {
        public const string ProductName = "DayCare Recording PelviTor";
        /// <summary>
        /// The trial lasts 14 days from the day the trial record is created. The limits count
        /// active children and all invoices.
        /// </summary>
        public const int TrialDays = 14;
        public const int TrialChildLimit = 5;
        public const int TrialInvoiceLimit = 10;

        private readonly RegistryStorageService _registryStorageService;
        private readonly MachineFingerprintService _machineFingerprintService;
        private readonly TrialLicenseRepository _trialLicenseRepository;
        private readonly ChildRepository _childRepository;
        private readonly InvoiceRepository _invoiceRepository;
        private readonly LicenseVerificationService _licenseVerificationService;

        public LicensingService(
            RegistryStorageService registryStorageService,
            MachineFingerprintService machineFingerprintService,
            TrialLicenseRepository trialLicenseRepository,
            ChildRepository childRepository,
            InvoiceRepository invoiceRepository,
            LicenseVerificationService licenseVerificationService)
        {
            _registryStorageService = registryStorageService;
            _machineFingerprintService = machineFingerprintService;
            _trialLicenseRepository = trialLicenseRepository;
            _childRepository = childRepository;
            _invoiceRepository = invoiceRepository;
            _licenseVerificationService = licenseVerificationService;
        }

        /// <summary>
        /// Creates the trial record only when none exists, so later starts never move the start
        /// date or replace the stored fingerprint. The record always uses id 1.
        /// </summary>
        public void InitializeTrial()
        {
            var current = _trialLicenseRepository.Get();
            if (current != null)
            {
                return;
            }

            var machine = _machineFingerprintService.GetCurrentMachineIdentity();
            _trialLicenseRepository.Save(new TrialLicenseInfoRecord
            {
                TrialLicenseInfoId = 1,
                TrialStartDate = DateTime.Today,
                TrialEndDate = DateTime.Today.AddDays(TrialDays),
                IsActivated = false,
                MachineFingerprint = machine.NormalizedFingerprint,
                ComputerCode = machine.ComputerCode,
                ActivationStateBlob = string.Empty,
                LastCheckedOn = DateTime.Now
            });
        }

        public LicenseStatusSnapshot GetStatus()
        {
            var machine = _machineFingerprintService.GetCurrentMachineIdentity();
            var trial = _trialLicenseRepository.Get();
            // The stored key is decoded through Unprotect. A missing or undecodable value gives an
            // empty key, which Validate rejects with "Enter a license key.".
            string installedKey = Unprotect(_registryStorageService.GetString(AppSettingKeys.InstalledLicenseKey, string.Empty));
            var validation = _licenseVerificationService.Validate(installedKey, ProductName, AppVersionService.GetCurrentVersion(), machine.ComputerCode);
            bool isLicensed = validation.IsValid;

            // The outcome is written back on every call, so IsActivated follows the current key.
            // It becomes false again if the key stops validating, for example after the assembly
            // version changes.
            if (trial != null)
            {
                trial.LastCheckedOn = DateTime.Now;
                trial.IsActivated = isLicensed;
                _trialLicenseRepository.Save(trial);
            }

            return new LicenseStatusSnapshot
            {
                MachineIdentity = machine,
                TrialStatus = BuildTrialStatus(isLicensed, trial),
                InstalledKey = installedKey,
                ProductVersion = AppVersionService.GetCurrentVersion(),
                IsLicensed = isLicensed,
                StatusMessage = isLicensed ? "License active." : validation.Message ?? "License not activated."
            };
        }

        /// <summary>
        /// Expects the trial record that InitializeTrial creates, since a valid key leads to
        /// updating it below.
        /// </summary>
        public LicenseValidationResult Activate(string key)
        {
            var machine = _machineFingerprintService.GetCurrentMachineIdentity();
            var result = _licenseVerificationService.Validate(key, ProductName, AppVersionService.GetCurrentVersion(), machine.ComputerCode);
            if (!result.IsValid)
            {
                return result;
            }

            // The key is stored only after it validates, so a rejected key never replaces a
            // working one. Normalizing first drops the line breaks left by pasting.
            _registryStorageService.SetString(AppSettingKeys.InstalledLicenseKey, Protect(LicenseKeyService.Normalize(key)));

            var trial = _trialLicenseRepository.Get();
            trial.IsActivated = true;
            trial.ActivationStateBlob = Protect("ACTIVE");
            trial.LastCheckedOn = DateTime.Now;
            _trialLicenseRepository.Save(trial);

            result.Message = "Product activated successfully.";
            return result;
        }

        public bool CanAddChildren()
        {
            var status = GetStatus();
            // A licensed user has no count limit; a trial user needs fewer than 5 active children.
            // In an unexpired trial with 4 children and under 10 invoices this is true. At 5
            // children the trial turns read-only and this is false.
            return !status.TrialStatus.IsReadOnly && (status.IsLicensed || _childRepository.GetActiveChildCount() < TrialChildLimit);
        }

        public bool CanCreateInvoices()
        {
            var status = GetStatus();
            return !status.TrialStatus.IsReadOnly && (status.IsLicensed || _invoiceRepository.GetInvoiceCount() < TrialInvoiceLimit);
        }

        public bool IsReadOnly()
        {
            return GetStatus().TrialStatus.IsReadOnly;
        }

        private TrialStatus BuildTrialStatus(bool isLicensed, TrialLicenseInfoRecord? trial)
        {
            // A licensed status skips the date and count checks entirely and reports zero
            // remaining days.
            if (isLicensed)
            {
                return new TrialStatus
                {
                    IsLicensed = true,
                    RemainingDays = 0,
                    StatusMessage = "Activated."
                };
            }

            var today = DateTime.Today;
            // Counts whole days to the end date and never goes below zero. A trial started on day
            // 0 ends on day 14, so day 10 shows 4, and any day past the end shows 0.
            int remainingDays = Math.Max((trial!.TrialEndDate - today).Days, 0);
            // The test is strictly greater, so the trial is still usable on its end date itself
            // and expires from the next day.
            bool isExpiredByDate = today > trial.TrialEndDate;
            bool isBlockedByChildLimit = _childRepository.GetActiveChildCount() >= TrialChildLimit;
            bool isBlockedByInvoiceLimit = _invoiceRepository.GetInvoiceCount() >= TrialInvoiceLimit;
            // Any one cause makes the trial read-only. The message names only the first cause,
            // checked in the order date, children, invoices.
            bool isReadOnly = isExpiredByDate || isBlockedByChildLimit || isBlockedByInvoiceLimit;

            string message;
            if (isExpiredByDate) message = "Trial period ended.";
            else if (isBlockedByChildLimit) message = "Trial child limit reached.";
            else if (isBlockedByInvoiceLimit) message = "Trial invoice limit reached.";
            else message = $"Trial active. {remainingDays} day(s) remaining.";

            return new TrialStatus
            {
                IsLicensed = false,
                IsReadOnly = isReadOnly,
                IsExpiredByDate = isExpiredByDate,
                IsBlockedByChildLimit = isBlockedByChildLimit,
                IsBlockedByInvoiceLimit = isBlockedByInvoiceLimit,
                RemainingDays = remainingDays,
                StatusMessage = message
            };
        }

        /// <summary>
        /// Reverses the UTF-8 bytes and Base64-encodes them; Unprotect undoes the same two steps in
        /// the opposite order. Blank input becomes an empty string.
        /// </summary>
        private static string Protect(string? text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return string.Empty;
            }

            var bytes = Encoding.UTF8.GetBytes(text);
            Array.Reverse(bytes);
            return Convert.ToBase64String(bytes);
        }

        private static string Unprotect(string? text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return string.Empty;
            }

            // A stored value that is not valid Base64 yields an empty string instead of an
            // exception, which GetStatus treats as no installed key.
            try
            {
                var bytes = Convert.FromBase64String(text);
                Array.Reverse(bytes);
                return Encoding.UTF8.GetString(bytes);
            }
            catch
            {
                return string.Empty;
            }
        }
    }
}
