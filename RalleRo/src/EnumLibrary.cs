/*
 * Shared enums and structs for the program: conversion type, signedness, byte order, LED kind and
 * LED colour choices, and font descriptions. A tFonts entry groups a font's names with an array of
 * tFontSize records, each giving a height, width, correction, digits-only flag and file name.
 */
using System;

namespace RalleRo
{
    public enum eConvType
    {
        LINEAR,
        BY_PART
    }

    public enum eSigned
    {
        UNSIGNED,
        SIGNED
    }

    public enum eOrder
    {
        MSB_LSB,
        LSB_MSB
    }

    public struct tFontSize
    {
        public int iHeight;
        public int iWidth;
        public int iCorrection;
        public bool bOnlyDigit;
        public String fileName;
    }

    public struct tFonts
    {
        public String sName;
        public String sFriendlyName;
        public tFontSize[] pSizes;
    }

    public enum eLedType
    {
        ALERT,
        DIAG,
        TRIGGER,
        MSG
    }

    public enum eLedColor
    {
        FF000000,
        FF0000FF,
        FF00FF00,
        FF00FFFF,
        FF808080,
        FFFFC000,
        FFFF0000,
        FFFF00FF,
        FFFFFF00,
        FFFFFFFF
    }
}
