@echo off
rem Started by UpdateWindow once the update is downloaded: runs the downloaded installer.
start "" "%LOCALAPPDATA%\TeldeNix\TeldeNixToUpdate.exe"
